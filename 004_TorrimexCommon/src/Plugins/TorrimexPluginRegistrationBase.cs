/*
 * Base for a plugin registration entry, naming a DLL path and a class to construct from it.
 */
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Common.Plugins
{
    public abstract class TorrimexPluginRegistrationBase
    {
        private string _dllFilePath;
        public string DllFilePath 
        { 
            get
            {
                return _dllFilePath;
            }
            set
            {
                // The getter returns the converted path, which the registration service uses as
                // its assembly lookup key.
                _dllFilePath = DirectoryHelpers.GetFullyQualifiedFileName(value);
            }
        }
        public string ClassName { get; set; }

        protected TorrimexPluginRegistrationBase() { }
    }
}
