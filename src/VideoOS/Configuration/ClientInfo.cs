/*
 * Holds compile-time string constants that describe an assembly and its product, grouped in two
 * abstract classes that cannot be instantiated and act only as containers. Being const, the values
 * are copied into referencing code at compile time, so changes need a rebuild of those callers.
 */
using System;

namespace VideoOS.Configuration
{
    internal abstract class AssemblyInfo
    {
        public const string MajorVersion = "1";
        public const string MinorVersion = "0";
        public const string BuildNumber = "0";
        public const string Revision = "0";
        /// <summary>
        /// Version restates MajorVersion, MinorVersion, BuildNumber and Revision joined by dots,
        /// but nothing links them, so each must be edited by hand.
        /// </summary>
        public const string Version = "1.0.0.0";
        public const string FileVersion = "1.0.0.0";
        public const string Description = "Northwind Vision XProtect Smart Client";
        public const string Comments = "";
        public const string Configuration = "Release";
        public const string FullDescription = "Northwind Vision XProtect Smart Client";

    }

    internal abstract class ProductInfo
    {
        public const string Company = "Northwind Vision Ltd";
        public const string Product = "Common Components";
        public const string Copyright = "Copyright © Northwind Vision Ltd. All rights reserved";
        public const string Trademark = "";
        public const string Major = "8";
        public const string Minor = "0";
        public const string Build = "1305";
        public const string BuildDate = "2013-05-13T16:44:07+02:00";
        public const string Revision = "1";
        /// <summary>
        /// Likewise joins Major, Minor, Build and Revision: "8", "0", "1305", "1" give
        /// "8.0.1305.1".
        /// </summary>
        public const string ProductVersion = "8.0.1305.1";
    }
}
