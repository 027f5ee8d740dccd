using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine;
using UnityEngine.Engine;

namespace Game.Tests.Economy
{
    /// <summary>The program signed in as hero, in a building its main data's state names or that the HUD leads to.</summary>
    public abstract class EconomyTest : LoginTest
    {
        protected string PlayerFile => Path.Combine(DataDir, "players", "hero.xml");
        protected string ItemsFile => Path.Combine(DataDir, "items", "hero.xml");

        /// <summary>Signs in with the main data's state set to that building's.</summary>
        protected void SignInInto(string state)
        {
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("state=\"MainObject\"", $"state=\"{state}\""));
            StartProgram();
            SignIn("hero", "hero123");
        }

        protected static GameStates State => Ask<IGameModelProvider>().GetGameModel().GameState;

        /// <summary>A text at that path while it shows, else null.</summary>
        protected static string Text(string path) =>
            EngineLoop.FindPath(path) is { activeInHierarchy: true } found ? found.GetComponent<TMPro.TextMeshProUGUI>().text : null;

        /// <summary>Whether a message window shows that text (other windows' messages may show beside it).</summary>
        protected static bool Said(string text) => Object.FindObjectsOfType<TMPro.TextMeshProUGUI>()
            .Any(field => field.name == "messageTextField" && field.text == text);
    }
}
