using System;
using System.IO;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.SceneManagement;

namespace Start
{
    internal static class Program
    {
        /// <summary>
        /// Loads "Preloader" as the engine player loads the first scene, then runs frames until
        /// Application.Quit() is called. Commands (dump, click, type, key, quit) come from standard input.
        /// The game server is the stand-in on 127.0.0.1, at the port given as the first argument or in
        /// GAME_SERVER_PORT (8080 when neither is given). A second argument names another first scene (EffectsEditor, the
        /// staff's effects editor).
        /// </summary>
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080";
            Boot.ServerUrl = $"http://127.0.0.1:{int.Parse(port)}/";
            PlayerPrefs.FilePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            Boot.RegisterScenes();
            SceneManager.LoadScene(args.Length > 1 ? args[1] : "Preloader");
            EngineLoop.Run();
        }
    }
}
