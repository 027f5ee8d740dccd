using System;
using System.IO;
using System.Linq;
using GameServer;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Game.Tests.Login
{
    /// <summary>
    /// Starts the program as Program does, against the game server stand-in run in-process on a free port of
    /// 127.0.0.1 with its own copy of the stand-in's data.
    /// </summary>
    public abstract class LoginTest : EngineTest
    {
        protected const string Form = "UI/regularContainer/SignIn(Clone)/instance/bindings/";
        protected readonly Server Server;
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        protected bool Authenticated;

        protected LoginTest()
        {
            var source = Path.Combine(AppContext.BaseDirectory, "GameServerData");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(DataDir, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Server = Server.Start(0, DataDir);
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }

        /// <summary>
        /// A start of the program (the PlayerPrefs file stays, the cookies go, as after a process exit), run until
        /// its scenes are loaded; <paramref name="beforeScenes"/> runs once the registries are there, before any scene is built.
        /// </summary>
        protected void StartProgram(Action beforeScenes = null)
        {
            EngineLoop.Reset();
            UnityWebRequest.ClearCookieCache(null);
            Authenticated = false;
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            beforeScenes?.Invoke();
            SceneManager.LoadScene("Preloader");
            RunUntil(() => Ask<IAuthentication>() != null && !SceneManager.GetSceneByName("Preloader").IsValid());
            Ask<IAuthentication>().OnAuthenticated += () => Authenticated = true;
        }

        protected static T Ask<T>() => Boot.Registry.Ask<T>();

        protected void SignIn(string login, string password)
        {
            RunUntil(() => EngineLoop.FindPath(Form + "signInButton") != null);
            Command($"type {Form}loginInput {login}");
            Command($"type {Form}passwordInput {password}");
            Command($"click {Form}signInButton");
        }

        /// <summary>A start of the program, signed in and run until the game model's state is the main square.</summary>
        protected void StartAndSignIn(string login = "hero", string password = "hero123")
        {
            StartProgram();
            SignIn(login, password);
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare);
        }

        protected static string Shown(string window) =>
            EngineLoop.FindPath($"UI/overlayContainer/{window}(Clone)/messageTextField")?.GetComponent<TMPro.TextMeshProUGUI>().text;

        /// <summary>Whether a message window shows the text (other messages may show beside it).</summary>
        protected static bool Message(string text) => EngineLoop.Dump().Contains($"MessageDisplay(Clone)/messageTextField  \"{text}\"");

        protected bool Requested(string pathAndQuery) =>
            Server.Requests.Any(r => r.Path + (r.Query.Count > 0 ? "?" + string.Join("&", r.Query.Select(q => q.Key + "=" + q.Value)) : "") == pathAndQuery);
    }
}
