namespace VideoOS.RemoteClient.MainApp
{
    internal abstract class AssemblyInfo
    {
        internal const string AssemblyVersion = "1.0.0.0";
        internal const string ProductName = "VideoOS";
        internal const string Description = "Client";
        internal const string Comments = "";
        internal const string FullDescription = Description;
    }
}
