using Start;
using UnityEngine;
using VelroLix;

namespace Game.Tests.VelroLix
{
    public static class HostSettings
    {
        /// <summary>The scene's ScriptableObjectsStaticInterface holding the "HttpHost" setting pointed at this server, and more assets.</summary>
        public static void PointHostsHere(this LocalServer server, params ScriptableObject[] more)
        {
            var host = SceneBuilder.Asset<StringValue>(("_defaultState", server.Url));
            host.name = "HttpHost";
            var all = new ScriptableObject[more.Length + 1];
            all[0] = host;
            more.CopyTo(all, 1);
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface", ("_scriptableObjects", all));
        }
    }
}
