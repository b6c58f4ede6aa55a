
/*
 * Extends the id-and-name summary with the same settings AddPasswordPolicyDto carries: length
 * bounds, character requirements, history threshold and password ages.
 */
namespace Torrimex.Client.Model.Dto.PasswordPolicies
{
    public class PasswordPolicyDetailDto : PasswordPolicySummaryDto
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public bool RequireNumber { get; set; }
        public bool RequireSymbol { get; set; }
        public bool RequireUpperCase { get; set; }
        public int PasswordHistoryThreshold { get; set; }
        public int MinimumPasswordAge { get; set; }
        public int MaximumPasswordAge { get; set; }
    }
}
