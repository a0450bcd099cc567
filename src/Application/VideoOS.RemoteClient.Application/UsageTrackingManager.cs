using System;
using VideoOS.Platform;

namespace VideoOS.RemoteClient.Application
{
    /// <summary>
    /// Hands the application's usage and exceptions to the platform's telemetry client.
    /// </summary>
    public class UsageTrackingManager
    {
        public void TrackException(Exception exception) => ClientControl.Instance.TelemetryClient.TrackException(exception);

        public void Stop() => ClientControl.Instance.TelemetryClient.Flush();
    }
}
