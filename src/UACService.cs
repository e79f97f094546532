/*
 * Checks whether the process lacks administrator rights and relaunches a program with the runas
 * verb, which asks Windows for elevation.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;

namespace DrateRia
{
    public static class UACService
    {
        public static bool RunElevated(string fileName, string additionalArguments = "")
        {
            // ignoreinstance is joined to additionalArguments with no separator, so pass " /x" to
            // get "ignoreinstance /x".
            var processInfo = new ProcessStartInfo
            {
                Verb = "runas",
                FileName = fileName,
                Arguments = "ignoreinstance" + additionalArguments
            };

            try
            {
                Process.Start(processInfo);
            }
            catch (Exception)
            {
                // Any failure, including the user declining the elevation prompt, returns false.
                return false;
            }

            return true;
        }

        public static bool NeedUAC()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                if (identity != null)
                {
                    var principal = new WindowsPrincipal(identity);
                    return !principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }

            return true;
        }
    }
}
