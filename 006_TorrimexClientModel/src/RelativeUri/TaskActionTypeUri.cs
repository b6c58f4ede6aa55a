/*
 * Route strings for task action type calls: fixed segments for list, create and update, and
 * GetDetail and Delete, which append one type's Guid to "GetTaskActionType/" or
 * "DeleteTaskActionType/".
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class TaskActionTypeUri
    {
        public static string ServiceName { get { return "Api/TaskActionTypes"; } }

        public static string GetTaskActionTypes { get { return "GetFilteredTaskActionTypes"; } }
        public static string CreateTaskActionType { get { return "CreateTaskActionType"; } }
        public static string UpdateTaskActionType { get { return "UpdateTaskActionType"; } }

        public static string GetDetail(Guid id)
        {
            return $"GetTaskActionType/{id}";
        }

        public static string Delete(Guid id)
        {
            return $"DeleteTaskActionType/{id}";
        }
    }
}
