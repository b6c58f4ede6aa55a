/*
 * Builds the printer command text for a job from a TorrimexPrintLabelTemplate and sends that text
 * to the printer. InitializeAsync opens the template once. QueuePrintAsync fetches a tag number
 * and writes it and a generated job name into the print properties. It then renders the template
 * either once or, when a label replication config matches the template path, once for the original
 * and once for each custom label. For custom labels it applies property overrides to a copied
 * property set. The rendered blocks are concatenated into a single command, logged at debug level
 * and sent along with the "Tag Count" value.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Printers;
using System;
using System.Threading.Tasks;
using Torrimex.Printer.State.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers.Status;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Common;
using Torrimex.Client.Model;
using Melvetor.Squid.Lite.Extensions;
using System.Linq;

namespace Torrimex.Print.PrinterApi.PrintJobs
{
    public class TorrimexNativePrintJob : TorrimexPrintJobBase, IPrintJob
    {
        public TorrimexPrintLabelTemplate PrintTemplate;
        private IOrderProcessorService _orderProcessorService;
        private readonly IStateMachine<LabelReplicationConfig> _labelReplicationConfigState;

        public bool IsCompleted { get; set; }

        public TorrimexNativePrintJob(PrintModel printModel,
                                    ITemplateService templateService,
                                    ILocalConfigService localConfigService,
                                    IOrderProcessorService orderProcessorService,
                                    ILogService logService,
                                    IStateMachine<LabelReplicationConfig> labelReplicationConfigState)
            : base(printModel, templateService, localConfigService, logService)
        {
            _orderProcessorService = orderProcessorService;
            _labelReplicationConfigState = labelReplicationConfigState;
        }

        public void ClosePrintTemplate()
        {

        }

        public async Task<TorrimexPrintJobResult> QueuePrintAsync()
        {
            var jobNamePair = new TorrimexPrintJobNamePair();

            var tagName = await GetTagNumberAsync(PrintModel.CurrentPrintQuantity);
            // With no distributor an empty tag is accepted and the job continues under its
            // internal name; only a distributor returning an empty value counts as a server
            // failure.
            if (TagDistributor != null && string.IsNullOrEmpty(tagName))
            {
                _logService.LogMessage($"Failed to get tag number for {PrintModel.Name}", Melvetor.Squid.Contract.Enums.ErrorLevel.Error);
                return TorrimexPrintJobResult.ServerError; //failed to get a tag number from the server, tag distributor returns ""
            }

            // The tag is written into the print properties before rendering, so the template
            // content built below is generated after it.
            PrintModel.PrintProperties.SetTagNumber(tagName, "Tag Number");

            jobNamePair.InternalJobName = GetUniqueJobName();
            jobNamePair.JobName = !string.IsNullOrEmpty(tagName) ? tagName : jobNamePair.InternalJobName;
            // The internal name also goes into the properties, so the rendered label can carry it.
            PrintModel.PrintProperties.SetJobName(jobNamePair.InternalJobName);

            // The replication config is matched by exact template path against the job's template.
            var labelReplicationConfig = await _labelReplicationConfigState.GetState(x => x.TemplateFilePath == PrintModel.PrintTemplate.TemplatePath);
            var resultLabelTemplate = "";
            if (labelReplicationConfig != null)
            {
                // For example, IncludeOriginalLabel true with two custom labels yields three
                // rendered blocks in order: original, first custom, second custom. With it false
                // and no custom labels, the command is empty.
                if (labelReplicationConfig.IncludeOriginalLabel)
                {
                    resultLabelTemplate += PrintTemplate.LoadDynamicContent(PrintModel.PrintProperties, _logService);
                }

                foreach (var customLabel in labelReplicationConfig.CustomLabels)
                {
                    // Overrides are applied to the result of DeepCopy, not to
                    // PrintModel.PrintProperties directly.
                    var customPrintProperty = PrintModel.PrintProperties.DeepCopy();
                    
                    foreach (var prop in customLabel.PropertyOverrides)
                    {
                        // The new value comes from the override's format definition evaluated over
                        // the copied properties. If no property has the override's name, the value
                        // is dropped.
                        var value = customPrintProperty.GetFormatValue(prop.FormatDefinition);
                        var propertyToOverride = customPrintProperty.FirstOrDefault(x => x.SubStringName == prop.PropertyName);

                        if (propertyToOverride != null)
                            propertyToOverride.Value = value;
                    }

                    resultLabelTemplate += PrintTemplate.LoadDynamicContent(customPrintProperty, _logService);
                }
            }
            else
            {
                resultLabelTemplate += PrintTemplate.LoadDynamicContent(PrintModel.PrintProperties, _logService);
            }

            _logService.LogMessage($"Printer Command: {resultLabelTemplate}", Melvetor.Squid.Contract.Enums.ErrorLevel.Debug);

            // For a MockPrinter the original properties are appended as lines such as "Tag
            // Number": "123", separated by CRLF, after the command text.
            if (Printer is MockPrinter)
            {
                var properties = string.Join("\r\n", PrintModel.PrintProperties.Select(p => $"\"{p.SubStringName}\": \"{p.Value}\""));

                if (!string.IsNullOrEmpty(properties))
                    resultLabelTemplate += $"\r\n{properties}";
            }

            var printCount = 0;
            // A missing or non-numeric "Tag Count" leaves printCount at 0.
            int.TryParse(PrintModel.PrintProperties.GetSubstringValue("Tag Count"), out printCount);

            Printer.PrintFormattedLabel(resultLabelTemplate, jobNamePair, printCount);

            return TorrimexPrintJobResult.Success;
        }

        public void SetPrintManager(IPrintManager parent)
        {
            PrintManager = parent;
        }

        public async Task InitializeAsync(ITorrimexPrinter printer)
        {
            Printer = printer;
            // The template is opened only once; later calls just rebind the printer. A template of
            // another type fails the cast with InvalidCastException.
            if (PrintTemplate == null)
            {
                PrintTemplate = (TorrimexPrintLabelTemplate)_templateService.OpenTemplateDocument(PrintModel.PrintTemplate.TemplatePath, PrintModel.Printer);
            }
        }

        private async Task<string> GetTagNumberAsync(int currentIndex)
        {
            if (TagDistributor != null)
            {
                var tagNumber = await TagDistributor.GetTagNumber(currentIndex);
                return tagNumber;
            }

            return string.Empty;
        }
    }
}
