/*
 * Maps a task action type lookup to SystemTaskActionType, yielding null unless the lookup is
 * flagged SystemType and its Type text parses as that enum.
 */
using System;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public static class TaskActionTypeExtensions
    {
        public static SystemTaskActionType? ToSystemTaskActionType(this TaskActionTypeLookupDto dto)
        {
            if(dto.SystemType && Enum.TryParse(dto.Type, out SystemTaskActionType result))
            {
                return result;
            }

            return null;
        }
    }
}
