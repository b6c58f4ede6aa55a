
/*
 * Carries the settings for a new password policy: a name, length bounds, required character
 * classes, a history threshold, and minimum and maximum password ages.
 */
namespace Torrimex.Client.Model.Dto.PasswordPolicies
{
    public class AddPasswordPolicyDto 
    { 
        public string Name { get; set; }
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
