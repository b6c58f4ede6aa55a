/*
 * Processing state of an order: ready, processing or errored.
 */
namespace Torrimex.Client.Model.Enums;

public enum OrderStatus
{
    Ready,
    Processing,
    Errored
}
