/*
 * Holds the product's version parts as constants and joins them into dotted version strings, plus
 * a one-letter form of the revision.
 */
using System;
using System.Globalization;

namespace VideoOS.Common
{
    internal abstract class AssemblyInfo
    {
        internal const string Major = "13";
        internal const string Minor = "1";
        internal const string Build = "141";
        internal const string Revision = "1";
        /// <summary>
        /// Parses the revision culture-invariantly and adds 96 to get a lowercase letter, so
        /// revision 1 becomes char 97, "a".
        /// </summary>
        internal static string RevisionLetter => new string(Convert.ToChar(int.Parse(Revision, CultureInfo.InvariantCulture) + 96), 1);

        // Some additional versioning information
        internal const string BuildDate = "17-01-2019 14:09:45";
        internal const string Version = AssemblyInfo.Major + "." + AssemblyInfo.Minor + "." + AssemblyInfo.Build + "." + AssemblyInfo.Revision;
        internal const string FileVersion = AssemblyInfo.Major + "." + AssemblyInfo.Minor + "." + AssemblyInfo.Build + "." + AssemblyInfo.Revision;
    }
}
