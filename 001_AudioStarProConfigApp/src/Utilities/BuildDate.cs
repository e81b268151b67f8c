/*
 * Turns the four-part version number into a date counted from 1 January 2000: each unit of Build
 * adds one day (864000000000 ticks) and each unit of Revision adds two seconds.
 */
using System;
using System.Reflection;

namespace AudioStarProConfigApp.Utilities
{
    public static class BuildDate
    {
        public static DateTime GetAssemblyBuildDate()
        {
            // Reads the launched program's version, not this library's; e.g. Build 1, Revision 100
            // gives 2 January 2000 at 00:03:20.
            Version version = Assembly.GetEntryAssembly().GetName().Version;

            // Yuck.
            return new DateTime(2000, 1, 1).Add(
                new System.TimeSpan(
                    864000000000 * version.Build +        // days
                    10000000L * version.Revision * 2));   // seconds
        }

        /// <summary>
        /// Same arithmetic as above, applied to whatever version the caller passes in.
        /// </summary>
        public static DateTime GetDateFromVersion(Version version)
        {
            // Yuck.
            return new DateTime(2000, 1, 1).Add(
                new System.TimeSpan(
                    864000000000 * version.Build +        // days
                    10000000L * version.Revision * 2));   // seconds
        }
    }
}
