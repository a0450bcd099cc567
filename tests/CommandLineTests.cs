using System.Collections.Generic;
using System.IO;
using System.Threading;
using VideoOS.RemoteClient.Application.Data.Export.Job.ExportTasks;
using VideoOS.RemoteClient.Application.Managers.Offline.ViewerBuilder;
using VideoOS.Utilities.CommandLine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The command line, and the client for offline use that <c>-CreatePlayer</c> builds, as App calls them.
    /// </summary>
    public class CommandLineTests
    {
        private static ViewerBuilder StartBuild(string outputPath)
        {
            ViewerBuilder viewerBuilder = new ViewerBuilder(outputPath, ExportJobData.ExportXProtectFilesDirectoryName, new List<IFileMappingExporter>(), false, false, true);
            viewerBuilder.StartAsync();
            return viewerBuilder;
        }

        [Fact]
        public void ReadsBareNamedAndAbsentArgumentsWithoutRegardToCase()
        {
            Arguments arguments = new Arguments(new[] { "-CreatePlayer", "-OutputPath=/tmp/a=b", "loose" });

            Assert.NotNull(arguments["createplayer"]);
            Assert.Equal("/tmp/a=b", arguments["OUTPUTPATH"]);
            Assert.Null(arguments["help"]);
            Assert.Null(arguments["loose"]);
        }

        [Fact]
        public void ABuildCopiesTheProgramFolderIntoTheOutputPath()
        {
            string outputPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            ViewerBuilder viewerBuilder = StartBuild(outputPath);

            Assert.True(SpinWait.SpinUntil(() => viewerBuilder.State == ViewerBuilder.ViewerBuilderState.Finished, 60000));
            Assert.Equal(ViewerBuilder.ViewerBuilderResult.Ok, viewerBuilder.Result);
            Assert.Equal(100, viewerBuilder.Progress);
            Assert.True(File.Exists(Path.Combine(outputPath, ExportJobData.ExportXProtectFilesDirectoryName, "VideoOS.RemoteClient.Application.dll")));
            Directory.Delete(outputPath, true);
        }

        [Fact]
        public void ACancelledBuildEndsCanceled()
        {
            string outputPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            ViewerBuilder viewerBuilder = StartBuild(outputPath);
            viewerBuilder.Cancel();

            Assert.Equal(ViewerBuilder.ViewerBuilderState.Canceled, viewerBuilder.State);
            if (Directory.Exists(outputPath))
                Directory.Delete(outputPath, true);
        }

        [Fact]
        public void ABuildThatCannotWriteEndsFinishedAndFailed()
        {
            string file = Path.GetTempFileName();

            ViewerBuilder viewerBuilder = StartBuild(Path.Combine(file, "output"));

            Assert.True(SpinWait.SpinUntil(() => viewerBuilder.State == ViewerBuilder.ViewerBuilderState.Finished, 60000));
            Assert.Equal(ViewerBuilder.ViewerBuilderResult.Failed, viewerBuilder.Result);
            File.Delete(file);
        }
    }
}
