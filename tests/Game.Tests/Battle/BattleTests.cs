using System;
using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine.Engine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests.Battle
{
    public class BattleTests : LoginTest
    {
        private readonly ITestOutputHelper output;
        public BattleTests(ITestOutputHelper output) => this.output = output;

        private string PlayerFile => Path.Combine(DataDir, "players", "hero.xml");

        [Fact]
        public void Explore()
        {
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("MainObject", "CombatObject"));
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.Battle);
            try
            {
                RunUntil(() => EngineLoop.Dump().Contains("Cell_6_6"), 10);
                RunUntil(() => EngineLoop.FindPath("SmallHumanBattlefield(Clone)/myTurnIndicator") != null, 10);
                Frames(100);
                Command("click SmallHumanBattlefield(Clone)/cellsContainer/Cell_2_1");
                Command("click SmallHumanBattlefield(Clone)/cellsContainer/Cell_2_2");
                Frames(200);
                var ability = EngineLoop.Dump().Split('\n').First(l => l.Contains("Ability(Clone)/button")).Trim().Split("  ")[0];
                output.WriteLine("ABILITY " + ability);
                Command("click " + ability);
                Frames(100);
            }
            finally { output.WriteLine(string.Join("\n", Ask<Prividex.Code.Common.Interfaces.Battle.Log.IBattleLogModelProvider>().GetBattleLogModel().GetAllTextMessages().Select(m => "LOG " + m.Text))); output.WriteLine(EngineLoop.Dump()); output.WriteLine(string.Join("\n", Server.Requests.Select(r => r.Path))); }
        }
    }
}
