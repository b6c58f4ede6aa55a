/*
 * Heartbeat message whose BeatTime defaults to the UTC time of construction.
 */
using System;

namespace Torrimex.Client.Model.Dto.Agent
{
    public class AgentHeartBeatDto
    {
        public DateTime BeatTime { get; set; }

        public AgentHeartBeatDto()
        {
            BeatTime = DateTime.UtcNow;
        }
    }
}
