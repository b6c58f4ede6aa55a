/*
 * Scans the machine-wide uninstall registry entries and reports whether any entry's DisplayName
 * satisfies the caller's predicate, stopping at the first match.
 */
using System;

using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class DependencyExtensions
    {
        public static bool IsDependentSoftwareInstalled(Func<string, bool> predicate)
        {
            bool isInstalled = false;
            // search uninstall registry subkey of parent key
            string uninstallRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using (RegistryKey parentKeyOfUninstall = Registry.LocalMachine.OpenSubKey(uninstallRegistryKey))
            {
                // An absent uninstall key counts as nothing installed.
                if (parentKeyOfUninstall == null)
                {
                    return false;
                }

                foreach (string childSubKeyName in parentKeyOfUninstall.GetSubKeyNames())
                {
                    if (childSubKeyName == null)
                    {
                        continue;
                    }

                    using (var childKey = parentKeyOfUninstall.OpenSubKey(childSubKeyName))
                    {
                        var displayName = childKey.GetValue("DisplayName");

                        // The list holds exactly one item, which is null when the entry has no
                        // DisplayName, so the predicate must accept null.
                        List<string> aoftwareList = new List<string>()
                        {
                            displayName?.ToString() ,
                        };

                        isInstalled =aoftwareList.Any(predicate);
                        // The first matching entry ends the scan; if no entry matches, the result
                        // stays false.
                        if (isInstalled)
                        {
                            return isInstalled;

                        }
                    }
                }
            }

            return isInstalled;
        }
    }
}
