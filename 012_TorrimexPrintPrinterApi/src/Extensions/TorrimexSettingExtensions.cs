/*
 * Tells whether only used properties should be shown, read from the first stored setting.
 */
using System.Linq;
using System.Threading.Tasks;

using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class TorrimexSettingExtensions
    {
        public static async Task<bool> IsShowUsedPropertyOnly(this IStateMachine<TorrimexSetting> settings)
        {
            var torrimexSettings = settings == null ? null : await settings.GetStateCollectionAsync();
            // A null state machine or no stored settings means used properties only.
            if (torrimexSettings == null || !torrimexSettings.Any())
            {
                return true;
            }

            return torrimexSettings[0].PropertiesVisibility == PrintPropertiesVisibility.ShowUsedOnly;
        }
    }
}
