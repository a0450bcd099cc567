// Stand-in for Syncfusion's licensing (a commercial package not served here): keeps the key it is given,
// validates nothing and grants nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string LicenseKey { get; set; }

        public static void RegisterLicense(string licenseKey) => LicenseKey = licenseKey;
    }
}
