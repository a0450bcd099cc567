namespace VideoOS.RemoteClient.Application.Data.Export.Job.ExportTasks
{
    public static class ExportJobData
    {
        /// <summary>
        /// The folder of an export that holds the client's program files.
        /// </summary>
        public const string ExportXProtectFilesDirectoryName = "Client Files";
    }

    /// <summary>
    /// Writes files of its own into an export.
    /// </summary>
    public interface IFileMappingExporter
    {
        void ExportFiles(string outputPath);
    }
}
