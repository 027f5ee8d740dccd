/*
 * Static accessor for the resource manager. The first read of instance creates a TMResourceManager
 * and later reads return that same object. The setter can install any ITMResourceManager, and
 * setting null makes the next read build a new one.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
    using FlashSubstitutes;
    using FlashSubstitutes.flash.display;
    using FlashSubstitutes.flash.utils;

    // Converted from Flash ActionScript
    public partial class TMResourceManager : ITMResourceManager
    {
        private static ITMResourceManager _me;
        public static ITMResourceManager instance
        {
            get
            {
                if (_me == null)
                {
                    _me = new TMResourceManager();
                }
                return _me;
            }
            set { _me = value; }
        }
    }
}
