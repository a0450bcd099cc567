using VideoOS.UI;

namespace VideoOS.Configuration
{
    internal abstract class AssemblyInfoMain
    {
        public const string MajorVersion = "1";
        public const string MinorVersion = "0";
        public const string BuildNumber = "0";
        public const string Revision = "0";


        public const string Version = MajorVersion + "." + MinorVersion + "." + BuildNumber + "." + Revision;
        public const string FileVersion = MajorVersion + "." + MinorVersion + "." + BuildNumber + "." + Revision;

        public const string Description = "VideoOS";    // This is the title that will be displayed in Programs
        public const string Comments = "";
        public const string Configuration = "Release";

        public const string FullDescription = "VideoOS";
    }
}
