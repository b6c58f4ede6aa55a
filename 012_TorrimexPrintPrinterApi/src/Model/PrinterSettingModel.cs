/*
 * Holds one printer's configuration: driver type, comms type, port details and template path, plus
 * a display name.
 */
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Printers;

namespace Torrimex.Print.PrinterApi.Model
{
    public class PrinterSettingModel
    {
        private string _friendlyName;

        public string Name { get; set; }
        public PrinterDriverType PrinterType { get; set; }

        public PrinterCommsType PrinterCommsType { get; set; }

        public string PortName { get; set; }

        public string PortConnectionString { get; set; }

        public string TemplatePath { get; set; }

        public string FriendlyName
        {
            // Falls back to Name when no friendly name or only whitespace was set, so "  " shows
            // Name. ToString returns this value, so list displays show it too.
            get => !string.IsNullOrWhiteSpace(_friendlyName) ? _friendlyName : Name;
            set => _friendlyName = value;
        }

        public override string ToString()
        {
            return this.FriendlyName;
        }
    }
}
