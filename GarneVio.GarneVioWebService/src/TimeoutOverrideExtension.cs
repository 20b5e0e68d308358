using System;

namespace GarneVio.GarneVioWebService
{
    /// <summary>
    /// Changes a client's operation timeout for the span of a using block; disposing puts the
    /// former value back. The new value is given in milliseconds, or else in hours.
    /// </summary>
    public static class TimeoutOverrideExtension
    {
        public interface ITimeoutOverride : IDisposable
        {
            int Value { get; set; }
        }

        public static ITimeoutOverride TimeoutOverride(this IGarneVioServiceClient client, int? milliseconds = null, double? hours = null)
        {
            var result = new Override(client);
            if (milliseconds.HasValue)
                result.Value = milliseconds.Value;
            else if (hours.HasValue)
                result.Value = (int)TimeSpan.FromHours(hours.Value).TotalMilliseconds;
            return result;
        }

        private sealed class Override : ITimeoutOverride
        {
            private readonly IGarneVioServiceClient client;
            private readonly int original;

            public Override(IGarneVioServiceClient client)
            {
                this.client = client;
                original = client.Timeout;
            }

            public int Value
            {
                get { return client.Timeout; }
                set { client.SetTimeout(value); }
            }

            public void Dispose()
            {
                client.SetTimeout(original);
            }
        }
    }
}
