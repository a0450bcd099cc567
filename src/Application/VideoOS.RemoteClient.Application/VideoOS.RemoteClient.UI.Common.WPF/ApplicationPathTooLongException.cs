using System;

namespace VideoOS.RemoteClient.UI.Common.WPF.Utils.AssemblyVersionCheck
{
    /// <summary>
    /// The program's path is too long to run from.
    /// </summary>
    public class ApplicationPathTooLongException : Exception
    {
        public string DisplayMessage => Message;
    }
}
