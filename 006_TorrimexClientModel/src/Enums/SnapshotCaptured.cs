/*
 * How a snapshot was captured: by upload or by timer.
 */
namespace Torrimex.Client.Model.Enums;

public enum SnapshotCaptured
{
    Upload,
    Timer,
}
