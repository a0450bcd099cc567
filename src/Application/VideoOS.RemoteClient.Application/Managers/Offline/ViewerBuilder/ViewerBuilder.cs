/*
 * Copies the program folder into a client-files folder under the output path on a background
 * thread, then runs each exporter against the output path. StartAsync sets Running and starts
 * Build; Build updates Progress per file and ends in Finished, or in Canceled when Cancel's flag
 * is seen. Cancel expects StartAsync to have run, since it joins the worker thread that StartAsync
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using VideoOS.RemoteClient.Application.Data.Export.Job.ExportTasks;

namespace VideoOS.RemoteClient.Application.Managers.Offline.ViewerBuilder
{
    /// <summary>
    /// Creates the client for offline use: copies the running client's program folder into the output path,
    /// then lets each exporter write its files there.
    /// </summary>
    public class ViewerBuilder
    {
        private readonly string _outputPath;
        private readonly string _clientFilesDirectoryName;
        private readonly List<IFileMappingExporter> _fileMappingExporters;
        private Thread _worker;
        /// <summary>
        /// Volatile so the worker thread sees a flag set by Cancel on another thread.
        /// </summary>
        private volatile bool _cancel;

        public ViewerBuilder(string outputPath, string clientFilesDirectoryName, List<IFileMappingExporter> fileMappingExporters, bool option1, bool option2, bool option3)
        {
            _outputPath = outputPath;
            _clientFilesDirectoryName = clientFilesDirectoryName;
            _fileMappingExporters = fileMappingExporters;
        }

        public enum ViewerBuilderState
        {
            NotStarted,
            Running,
            Finished,
            Canceled
        }

        public enum ViewerBuilderResult
        {
            Unknown,
            Ok,
            Failed
        }

        /// <summary>
        /// How much of the program folder is copied, 0 to 100.
        /// </summary>
        public int Progress { get; private set; }

        public ViewerBuilderState State { get; private set; }

        public ViewerBuilderResult Result { get; private set; }

        public void StartAsync()
        {
            State = ViewerBuilderState.Running;
            _worker = new Thread(Build) { IsBackground = true };
            _worker.Start();
        }

        /// <summary>
        /// Stops the build and returns when it has stopped.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
            _worker.Join();
        }

        private void Build()
        {
            try
            {
                // Trimming makes the Substring below skip exactly one separator: "C:\App\" becomes
                // "C:\App" (6 characters), and "C:\App\bin\x.dll".Substring(7) gives "bin\x.dll".
                string programFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
                string clientFilesFolder = Path.Combine(_outputPath, _clientFilesDirectoryName);
                string[] files = Directory.GetFiles(programFolder, "*", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    // Checked only between files; a cancelled run returns here, leaving State
                    // Canceled and Result Unknown and running no exporter.
                    if (_cancel)
                    {
                        State = ViewerBuilderState.Canceled;
                        return;
                    }

                    string target = Path.Combine(clientFilesFolder, files[i].Substring(programFolder.Length + 1));
                    // Creates each file's nested folder as needed; copies overwrite existing
                    // files.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(files[i], target, true);
                    // Integer percent: with 3 files it goes 33, 66, 100; an empty folder never
                    // enters the loop, so no division by zero occurs.
                    Progress = (i + 1) * 100 / files.Length;
                }

                foreach (IFileMappingExporter exporter in _fileMappingExporters)
                    exporter.ExportFiles(_outputPath);
                Result = ViewerBuilderResult.Ok;
            }
            catch (Exception)
            {
                // Any exception from copying or from an exporter gives Failed and skips the
                // exporters that remain.
                Result = ViewerBuilderResult.Failed;
            }

            // Finished whether the result is Ok or Failed, so callers read Result to tell them
            // apart.
            State = ViewerBuilderState.Finished;
        }
    }
}
