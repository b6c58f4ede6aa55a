/*
 * Route segments for the department service. ServiceName is the base, each other member names one
 * action, and methods that take an id append the Guid as a final path segment.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class DepartmentUri
    {
        public static string ServiceName => "Api/Departments";
        /// <summary>
        /// The property name and the returned segment differ; the route is GetFilteredDepartments.
        /// </summary>
        public static string GetDepartments => "GetFilteredDepartments";
        public static string CreateDepartment => "CreateDepartment";
        public static string UpdateDepartment => "UpdateDepartment";
        public static string UpdateDepartmentPeople => "UpdateDepartmentPeople";
        public static string UpdateDepartmentStructure => "UpdateDepartmentStructure";
        /// <summary>
        /// None of the GetMy variants put an id in the route.
        /// </summary>
        public static string GetMyDepartments => "GetMyDepartments";
        public static string GetMyDepartmentsDetail => "GetMyDepartmentsDetail";
        public static string GetMyDepartmentsDetailWithPeople => "GetMyDepartmentsDetailWithPeople";
        public static string GetMyDepartmentsDetailWithItems => "GetMyDepartmentsDetailWithItems";
        public static string GetMyDepartmentsDetailFull => "GetMyDepartmentsDetailFull";
        public static string GetMyPeopleInMyDepartments => "GetMyPeopleInMyDepartments";
        /// <summary>
        /// A Guid interpolates in its default D format, so this gives GetDepartment/ followed by 36
        /// hyphenated hex characters.
        /// </summary>
        public static string GetDepartment(Guid id) => $"GetDepartment/{id}";
        public static string GetDepartmentWithPeople(Guid id) => $"GetDepartmentWithPeople/{id}";
        public static string GetDepartmentWithItems(Guid id) => $"GetDepartmentWithItems/{id}";
        public static string GetDepartmentFullDetail(Guid id) => $"GetDepartmentFullDetail/{id}";
        public static string DeleteDepartment(Guid id) => $"DeleteDepartment/{id}";
    }
}
