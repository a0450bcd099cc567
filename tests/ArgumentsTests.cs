using VideoOS.Utilities.CommandLine;
using Xunit;

namespace Tests
{
    public class ArgumentsTests
    {
        [Fact]
        public void ReadsBareNamedAndAbsentArgumentsWithoutRegardToCase()
        {
            Arguments arguments = new Arguments(new[] { "-CreatePlayer", "-OutputPath=/tmp/a=b", "loose" });

            Assert.NotNull(arguments["createplayer"]);
            Assert.Equal("/tmp/a=b", arguments["OUTPUTPATH"]);
            Assert.Null(arguments["help"]);
            Assert.Null(arguments["loose"]);
        }
    }
}
