namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// An order exporter's strategy: writes one part of an order into the shared Excel package
    /// (the method of IExportStrategy).
    /// </summary>
    public interface IOrderExporterStrategy : IExportStrategy
    {
    }
}
