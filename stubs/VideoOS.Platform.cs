// Stand-in for the VideoOS.Platform SDK, the platform the client hosts plugins with (its maker's, not to be
// had here): only the members the client calls.
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace VideoOS.Platform
{
    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        /// <summary>
        /// The telemetry client; with no connection string nothing is sent.
        /// </summary>
        public TelemetryClient TelemetryClient { get; } = new TelemetryClient(new TelemetryConfiguration());
    }

    public static class Util
    {
        public static class PluginManager
        {
            private static List<PluginDefinition> _pluginDefinitions = new List<PluginDefinition>();

            public static void SetPluginDefinitions(List<PluginDefinition> pluginDefinitions) => _pluginDefinitions = pluginDefinitions;

            public static List<PluginDefinition> GetPluginDefinitions() => _pluginDefinitions;
        }
    }

    public abstract class PluginDefinition
    {
        public abstract string Name { get; }
    }
}
