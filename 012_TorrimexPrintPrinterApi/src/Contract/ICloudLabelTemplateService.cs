/*
 * Declares an asynchronous label template catalogue sync that returns a bool.
 */
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface ICloudLabelTemplateService
    {
        Task<bool> SyncLabelTemplateCatalogueAsync();
    }
}
