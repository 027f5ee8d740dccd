using System;

namespace FlashSubstitutes
{
    /// <summary>The program's substitute for Flash's Date: the moment it was made, getTime in milliseconds since 1970.</summary>
    public class FlashDate
    {
        private readonly DateTimeOffset _time = DateTimeOffset.Now;

        public long getTime() => _time.ToUnixTimeMilliseconds();

        public override string ToString() => _time.ToString("ddd MMM d HH:mm:ss 'GMT'zzz yyyy");
    }
}
