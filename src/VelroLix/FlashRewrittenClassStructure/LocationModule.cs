/*
 * MXModule subclass that records itself as the static instance when creationComplete runs, so
 * instance stays null until that hook has fired.
 */
using VelroLix.FlashRewrittenClassStructure.mx;

namespace VelroLix.FlashRewrittenClassStructure
{
    // Converted from Flash ActionScript
    public class LocationModule : MXModule
    {
        public static LocationModule instance;

        protected override void creationComplete()
        {
            instance = this;
        }

        public void sendErrorLog(int code, string message)
        {

        }
    }
}
