using Microsoft.Extensions.Logging;

namespace VideoOS.Common.Telemetry
{
    public static class Telemetry
    {
        /// <summary>
        /// The process's logger factory; it logs to the console.
        /// </summary>
        public static ILoggerFactory ProcessLoggerFactoryInstance { get; } = LoggerFactory.Create(builder => builder.AddConsole());
    }
}
