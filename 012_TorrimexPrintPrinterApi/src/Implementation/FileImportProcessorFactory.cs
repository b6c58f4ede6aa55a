/*
 * Maps a FileImportType to one of three processor instances supplied through the constructor. The
 * same instances are returned on every call, and any type not listed falls back to the direct file
 * print processor.
 */
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class FileImportProcessorFactory : IFileImportProcessorFactory
    {
        private readonly IFileImportProcessor _skuLookupAndPrintProcessor;
        private readonly IFileImportProcessor _directFilePrintProcessor;
        private readonly SkuLookupCreateAndPrintProcessor _skuLookupCreateAndPrintProcessor;

        public FileImportProcessorFactory(SkuLookupAndPrintProcessor skuLookupAndPrintProcessor,
            SkuLookupCreateAndPrintProcessor skuLookupCreateAndPrintProcessor,
            DirectFilePrintProcessor directFilePrintProcessor)
        {
            _skuLookupAndPrintProcessor = skuLookupAndPrintProcessor;
            _skuLookupCreateAndPrintProcessor = skuLookupCreateAndPrintProcessor;
            _directFilePrintProcessor = directFilePrintProcessor;
        }

        public IFileImportProcessor Resolve(FileImportType type)
        {
            switch (type)
            {
                case FileImportType.DirectFilePrint:
                    return _directFilePrintProcessor;
                case FileImportType.SkuLookupAndPrint:
                    return _skuLookupAndPrintProcessor;
                case FileImportType.SkuLookupPrintAndCreateItem:
                    return _skuLookupCreateAndPrintProcessor;
                // Enum values that are not listed, including casts of undefined numbers, return
                // the direct print processor rather than throwing.
                default:
                    return _directFilePrintProcessor;
            }
        }
    }
}
