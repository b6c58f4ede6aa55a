/*
 * Maps a license agent type, given either as the enum or as its name, to a source type. The string
 * form parses the name and then uses the enum mapping.
 */
using System;

namespace Navigator.SharedKernel.Enums
{
    public static class LicenseAgentTypeMapperExtensions
    {
        public static SourceType ToSourceType(this LicenseAgentType agentType)
        {
            switch (agentType)
            {
                case LicenseAgentType.Handheld:
                    return SourceType.Handheld;
                case LicenseAgentType.Portal:
                    return SourceType.Portal;
                // This is the one case whose target name differs from its source name.
                case LicenseAgentType.FileIntegrationService:
                    return SourceType.FileImport;
                case LicenseAgentType.PosReader:
                    return SourceType.PosReader;
                case LicenseAgentType.ApiAccess:
                    return SourceType.ApiAccess;
                // Any value without its own case falls back to Portal, including an integer cast
                // to the enum that names no member.
                default:
                    return SourceType.Portal;
            }
        }
        public static SourceType ToSourceType(this string licenseAgentType)
        {
            // Enum.Parse is case-sensitive and throws on a null or unknown name. For example,
            // "Handheld" gives SourceType.Handheld, but "handheld" throws. A numeric string such
            // as "0" is parsed as the underlying value.
            return ToSourceType((LicenseAgentType)Enum.Parse(typeof(LicenseAgentType), licenseAgentType));
        }
    }
}
