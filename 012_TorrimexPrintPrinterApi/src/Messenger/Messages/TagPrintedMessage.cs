/*
 * Announces a printed tag, carrying the print model, the tag number and the batch label count.
 */
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Messenger.Messages;

public class TagPrintedMessage : XMessage
{
    public PrintModel Model { get; }
    public string TagNumber { get; }
    public int BatchNumber { get; }

    public TagPrintedMessage(PrintModel model, string tagNo)
    {
        Model = model;
        this.TagNumber = tagNo;
        // This is a copy of the count taken at construction, so later changes to the model's
        // PrintBatchLabelCount are not reflected here.
        this.BatchNumber = model.PrintBatchLabelCount;
    }
}
