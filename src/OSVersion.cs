/*
 * Tells whether the process runs on a Windows generation before Vista.
 */
using System;

namespace DrateRia
{
    public static class OSVersion
    {
        /// <summary>
        /// True only on Windows NT before version 6 (Vista), such as XP; any other system gives
        /// false.
        /// </summary>
        public static bool OlderThanVista()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major < 6;
        }
    }
}
