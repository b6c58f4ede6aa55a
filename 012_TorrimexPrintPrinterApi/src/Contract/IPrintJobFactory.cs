/*
 * Creates a print job from a print model.
 */
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrintJobFactory
    {
        IPrintJob Create(PrintModel model);
    }
}
