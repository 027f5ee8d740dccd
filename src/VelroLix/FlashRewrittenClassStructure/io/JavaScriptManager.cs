using UnityEngine;

namespace VelroLix.FlashRewrittenClassStructure.io
{
    /// <summary>The Flash client's calls into the page's JavaScript (the engine's external call), and the client that makes them.</summary>
    public class JavaScriptManager
    {
        public static TMAppContext SwfClient;

        private static JavaScriptManager __instance;

        public static JavaScriptManager instance => __instance ??= new JavaScriptManager();

        public static void call(string functionName, params object[] args) => Application.ExternalCall(functionName, args);
    }
}
