/*
 * Supplies the printer API's settings from the application's appSettings. Each setting has a
 * fallback for when its key is missing or cannot be converted. Boolean and integer settings are
 * re-read on every access. Folder paths, the base URL, the tag identifier and the error-level set
 * are computed on first access and cached in their backing fields for the life of the instance, so
 * later config changes are not seen. Every folder path is built under FileRoot, so changing that
 * one setting moves all of them together.
 */
using Torrimex.Print.PrinterApi.Contract;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class LocalConfigService : ILocalConfigService
    {
        /// <summary>
        /// A missing key reads as false, because AppSettings returns null and Convert.ToBoolean
        /// treats a null string as false. Text other than true or false (in any case) throws, and
        /// the catch also returns false.
        /// </summary>
        public bool VerboseLoggingEnabled
        { 
            get
            {
                try
                {
                    return Convert.ToBoolean(ConfigurationManager.AppSettings["VerboseLoggingEnabled"]);
                }
                catch
                {
                    return false;
                }

            }
        }

        public bool LogErrorsToApi
        {
            get
            {
                try
                {
                    return Convert.ToBoolean(ConfigurationManager.AppSettings["LogErrorsToApi"]);
                }
                catch
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Expects a JSON array of enum names or numbers, for example ["Warning","Error"]; the
        /// StringEnumConverter is what lets the names parse. A missing key makes DeserializeObject
        /// throw on the null string, and malformed JSON throws too; either way the catch caches
        /// Error and Fatal.
        /// </summary>
        public HashSet<ErrorLevel> ErrorLevelsToLogToApi
        {
            get
            {
                if (_errorLevelsToLogToApi == null)
                {
                    try
                    {
                        var jsonSerializerSettings = new JsonSerializerSettings();

                        jsonSerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());

                        _errorLevelsToLogToApi =
                            JsonConvert.DeserializeObject<HashSet<ErrorLevel>>(
                                ConfigurationManager.AppSettings["ErrorLevelsToLogToApi"], jsonSerializerSettings);
                    }
                    catch
                    {
                        _errorLevelsToLogToApi = new HashSet<ErrorLevel>() { ErrorLevel.Error, ErrorLevel.Fatal };
                    }
                }
                return _errorLevelsToLogToApi;
            }
        }

        /// <summary>
        /// Backing store for ErrorLevelsToLogToApi; null means the setting has not been parsed yet.
        /// </summary>
        private HashSet<ErrorLevel> _errorLevelsToLogToApi = null;

        public string PrintedTagCacheFolderPath
        {
            get
            {
                if (_printedTagCacheFolderPath == null)
                {
                    _printedTagCacheFolderPath = Path.Combine(FileRoot, "PrintedTagCache");
                }
                return _printedTagCacheFolderPath;
            }
        }

        string _printedTagCacheFolderPath = null;

        public string TemplatesFolderPath
        {
            get
            {
                if (_templatesFolderPath == null)
                {
                    _templatesFolderPath = Path.Combine(FileRoot, "Templates");
                }
                return _templatesFolderPath;
            }
        }
        private string _templatesFolderPath = null;

        public string CloudTemplatesFolderPath
        {
            get
            {
                if (_cloudTemplatesFolderPath == null)
                {
                    _cloudTemplatesFolderPath = Path.Combine(FileRoot, "CloudTemplates");
                    // The folder is created only on the read that first computes the path. Later
                    // reads return the cached path without checking the folder again.
                    if (!Directory.Exists(_cloudTemplatesFolderPath))
                    {
                        Directory.CreateDirectory(_cloudTemplatesFolderPath);
                    }
                }
                return _cloudTemplatesFolderPath;
            }
        }
        private string _cloudTemplatesFolderPath = null;

        public string TemplateThumbnailsFolderPath
        {
            get
            {
                if (_templateThumbnailsFolderPath == null)
                {
                    _templateThumbnailsFolderPath = Path.Combine(FileRoot, "Thumbnails");
                }
                return _templateThumbnailsFolderPath;
            }
        }
        private string _templateThumbnailsFolderPath = null;

        public string CloudTemplateThumbnailsFolderPath
        {
            get
            {
                if (_cloudTemplateThumbnailsFolderPath == null)
                {
                    _cloudTemplateThumbnailsFolderPath = Path.Combine(FileRoot, "CloudTemplateThumbnails");
                }
                return _cloudTemplateThumbnailsFolderPath;
            }
        }
        private string _cloudTemplateThumbnailsFolderPath = null;

        public string TorrimexBaseUrl
        {
            get
            {
                if (_torrimexBaseUrl == null)
                {
                    // The built-in default is used only when the key is absent. An empty value is
                    // kept as it is, because ?? replaces null only.
                    _torrimexBaseUrl = ConfigurationManager.AppSettings["TorrimexBaseUrl"] ?? "https://label-service-api.example";
                }
                return _torrimexBaseUrl;
            }
        }
        private string _torrimexBaseUrl = null;

        public int TagReservationBatchSize
        {
            get
            {
                try
                {
                    // A missing key gives 0, since Convert.ToInt32 of a null string returns 0.
                    // Only non-numeric or out-of-range text, such as "ten" or "99999999999", falls
                    // back to 10.
                    return Convert.ToInt32(ConfigurationManager.AppSettings["TagReservationBatchSize"]);
                }
                catch
                {
                    return 10;
                }
            }
        }

        public string TagIdentifier
        {
            get
            {
                if(_tagIdentifier == null)
                {
                    try
                    {
                        // An absent key yields "TagNumber". Whichever value is found is cached
                        // after the first read.
                        _tagIdentifier = ConfigurationManager.AppSettings["TagIdentifier"] ?? "TagNumber";
                    }
                    catch
                    {
                        _tagIdentifier = "TagNumber";
                    }
                }
                return _tagIdentifier;
            }
        }

        private string _tagIdentifier = null;

        /// <summary>
        /// Root for every folder path above. It comes from the FileRoot setting, or from the
        /// executing directory given by DirectoryHelpers when the key is absent or reading it
        /// throws. A relative setting is combined as given, so it resolves against the process's
        /// current directory.
        /// </summary>
        private string FileRoot
        {
            get
            {
                if (_fileRoot == null)
                {
                    try
                    {
                        _fileRoot = ConfigurationManager.AppSettings["FileRoot"] ?? DirectoryHelpers.GetExecutingDirectoryPath();
                    }
                    catch
                    {
                        _fileRoot = DirectoryHelpers.GetExecutingDirectoryPath();
                    }
                }
                return _fileRoot;
            }
        }

        private string _fileRoot = null;

        public bool EnableBartender
        {
            get
            {
                try
                {
                    // Unlike the flags above, unparseable text yields true here. A missing key
                    // still yields false, because Convert.ToBoolean(null) is false.
                    return Convert.ToBoolean(ConfigurationManager.AppSettings["EnableBartender"]);
                }
                catch
                {
                    return true;
                }
            }
        }

        public bool EnableMockPrinter
        {
            get
            {
                try
                {
                    // Same rules as EnableBartender: a missing key gives false and unparseable
                    // text gives true.
                    return Convert.ToBoolean(ConfigurationManager.AppSettings["EnableMockPrinter"]);
                }
                catch
                {
                    return true;
                }
            }
        }

        public int MockPrinterCount
        {
            get
            {
                try
                {
                    // A missing key gives 0; unparseable text gives 1.
                    return Convert.ToInt32(ConfigurationManager.AppSettings["MockPrinterCount"]);
                }
                catch
                {
                    return 1;
                }
            }
        }

        public int DelayBetweenScheduledJobsMs
        {
            get
            {
                try
                {
                    // A missing key gives 0; unparseable text gives 3000.
                    return Convert.ToInt32(ConfigurationManager.AppSettings["DelayBetweenScheduledJobsMs"]);
                }
                catch
                {
                    return 3000;
                }
            }
        }

        public string CloudTemplateCachePath
        {
            get
            {
                if(_cloudTemplateCachePath == null)
                {
                    // Built from CloudTemplatesFolderPath rather than FileRoot, so the first read
                    // also creates the CloudTemplates folder before this path is returned.
                    _cloudTemplateCachePath = Path.Combine(CloudTemplatesFolderPath, "CloudTemplateCache.db");
                }
                return _cloudTemplateCachePath;
            }
        }
        private string _cloudTemplateCachePath = null;

        public bool UseDummyBarcode
        {
            get
            {
                try
                {
                    // TryParse does not throw on bad input. Anything other than a case-insensitive
                    // "true", including a missing key, yields false; the catch only guards the
                    // settings read.
                    return Boolean.TryParse(ConfigurationManager.AppSettings["UseDummyBarcode"], out bool result) && result;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
