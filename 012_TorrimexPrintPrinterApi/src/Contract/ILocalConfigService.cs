/*
 * Read-only local settings covering logging, folder paths, the base URL, tag reservation batch
 * size, Bartender and mock printer switches, the delay between jobs and dummy barcode use.
 * TemplateServiceBase scans TemplatesFolderPath and CloudTemplatesFolderPath for templates and
 * writes their thumbnails under the matching thumbnail folder.
 */
using Melvetor.Squid.Contract.Enums;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface ILocalConfigService
    {
        bool VerboseLoggingEnabled { get; }
        bool LogErrorsToApi { get; }
        HashSet<ErrorLevel> ErrorLevelsToLogToApi { get; }
        string PrintedTagCacheFolderPath { get; }
        string TemplatesFolderPath { get; }
        string CloudTemplatesFolderPath { get; }
        string TemplateThumbnailsFolderPath { get; }
        string CloudTemplateThumbnailsFolderPath { get; }
        string TorrimexBaseUrl { get; }
        int TagReservationBatchSize { get; }
        string TagIdentifier { get; }
        bool EnableBartender { get; }
        bool EnableMockPrinter { get; }
        int MockPrinterCount { get; }
        int DelayBetweenScheduledJobsMs { get; }
        string CloudTemplateCachePath { get; }
        bool UseDummyBarcode { get; }
    }
}
