using System;

namespace VelroLix
{
    /// <summary>
    /// Unix time stamps for request parameters and cell ages.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static long GetUnixTime() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static long GetUnixTimeMilliSeconds() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public static uint Get1970Seconds(this DateTime dateTime) => (uint)new DateTimeOffset(dateTime).ToUnixTimeSeconds();
    }
}
