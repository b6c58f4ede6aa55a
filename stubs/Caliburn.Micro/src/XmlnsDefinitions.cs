// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
