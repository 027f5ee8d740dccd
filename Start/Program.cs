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
        /// </summary>
        private static void Main(string[] args)
        {
            PlayerPrefs.FilePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            Boot.RegisterScenes();
            SceneManager.LoadScene("Preloader");
            EngineLoop.Run();
        }
    }
}
