/*
 * Singleton created on the first read of instance; __allowInstantiation is raised only while that
 * construction runs. setStatus and addLog have empty bodies here, so the calls LogPlayer makes to
 * them show nothing.
 */
namespace VelroLix.FlashRewrittenClassStructureEditor.ui
{
    public class UIInterface
    {
        private static UIInterface __instance;
        private static bool __allowInstantiation;

        public static UIInterface instance
        {
            get
            {
                if (__instance == null)
                {
                    __allowInstantiation = true;
                    __instance = new UIInterface();
                    __allowInstantiation = false;
                }
                return __instance;
            }
        }

        public void setStatus(string str)
        {

        }

        public void addLog(string s)
        {

        }
    }
}
