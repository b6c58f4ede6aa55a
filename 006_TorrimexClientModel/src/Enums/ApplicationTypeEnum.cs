/*
 * Client application kinds, numbered 0 to 6 in declaration order.
 */
namespace Torrimex.Client.Model.Enums;

public enum ApplicationTypeEnum
{
    TorrimexHH,
    TorrimexRetailHH,
    OrderStation,
    TorrimexRetailPos,
    Eltera,
    Dravario,
    NORVOTEC_SampleCollector
}
