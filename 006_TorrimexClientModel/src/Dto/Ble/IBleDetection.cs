/*
 * Describes one detection as a tag number plus the time it was seen.
 */
using System;

namespace Torrimex.Client.Model.Dto.Ble;
public interface IBleDetection
{
    public string TagNumber { get; }
    public DateTime Timestamp { get; }
}
