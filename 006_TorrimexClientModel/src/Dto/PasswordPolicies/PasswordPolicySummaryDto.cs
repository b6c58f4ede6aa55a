/*
 * Identifies a password policy by its Guid and name only.
 */
using System;

namespace Torrimex.Client.Model.Dto.PasswordPolicies
{
    public class PasswordPolicySummaryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
