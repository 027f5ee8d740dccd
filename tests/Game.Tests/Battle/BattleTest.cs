using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Locations;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Battle.Log;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;

namespace Game.Tests.Battle
{
    /// <summary>
    /// The program signed in as hero, against the stand-in's battle server: hero's battle (data/battle/hero.xml) is
    /// with Rat on a 6x6 field, a move deals 25, a cast 40, and Rat hits back for 10 after each.
    /// </summary>
    public abstract class BattleTest : LocationsTest
    {
        protected const string Field = "SmallHumanBattlefield(Clone)/";

        protected string BattleFile => Path.Combine(DataDir, "battle", "hero.xml");

        protected static GameStates State => Ask<IGameModelProvider>().GetGameModel().GameState;

        protected static GameObject At(string path) => EngineLoop.FindPath(Field + path);

        protected static string Text(string path) => At(path)?.GetComponent<TMP_Text>()?.text;

        /// <summary>The texts shown under a container of the field, in order.</summary>
        protected static List<string> Texts(string container) =>
            At(container)?.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToList() ?? new List<string>();

        /// <summary>The battle log's lines.</summary>
        protected static List<string> Log => Ask<IBattleLogModelProvider>().GetBattleLogModel().GetAllTextMessages().Select(m => m.Text).ToList();

        /// <summary>Runs until the battle log holds the lines (in any order); on a time-out the log is told.</summary>
        protected static void RunUntilLogged(params string[] lines)
        {
            try { RunUntil(() => lines.All(Log.Contains)); }
            catch (TimeoutException e) { throw new TimeoutException("the battle log:\n" + string.Join("\n", Log) + "\n" + e.Message); }
        }

        /// <summary>The chips' kinds by cell, as the field shows them (without the marks of a picked or pointed cell).</summary>
        protected static Dictionary<string, string> Chips()
        {
            var chips = new Dictionary<string, string>();
            foreach (Transform cell in At("cellsContainer").transform)
                chips[cell.name] = cell.Find("chip")?.GetComponent<TMP_Text>()?.text.Split(' ')[0];
            return chips;
        }

        protected void EditBattle(Func<string, string> edit) => File.WriteAllText(BattleFile, edit(File.ReadAllText(BattleFile)));

        /// <summary>Signs in already in the battle (the state CombatObject, as an attack on the map leaves it) and waits for the first turn.</summary>
        protected void EnterBattle()
        {
            var player = Path.Combine(DataDir, "players", "hero.xml");
            File.WriteAllText(player, File.ReadAllText(player).Replace("\"MainObject\"", "\"CombatObject\""));
            StartProgram();
            SignIn("hero", "hero123");
            WaitForMyTurn();
        }

        protected static void WaitForMyTurn()
        {
            RunUntil(() => State == GameStates.Battle, 20);
            RunUntil(() => At("myTurnIndicator") != null && At("cellsContainer/Cell_6_6") != null && Text("rightForeView/nicknameField") == "Rat", 20);
        }

        /// <summary>Clicks one cell, then the other: the swap as a move.</summary>
        protected static void Swap(string from, string to)
        {
            Command($"click {Field}cellsContainer/{from}");
            Command($"click {Field}cellsContainer/{to}");
        }
    }
}
