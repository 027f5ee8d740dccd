/*
 * Opens the settings window by its id, either at program start or once signed in, and works its
 * toggles and sliders through click and type commands. The checks confirm that the widgets write
 * to ISettings and play a click sound. They also cover that a later start shows the saved values,
 * and that Reset All changes nothing until its yes/no prompt is confirmed.
 */
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;
using Xunit;
using ZenbeRix.Common.SoundSystem.SoundController;

namespace Game.Tests.UiHelpers
{
    public class SettingsTests : LoginTest
    {
        private const string Window = "UI/regularContainer/Settings(Clone)/";

        /// <summary>The program's start and the settings window opened by its id.</summary>
        private void OpenSettings(bool signedIn = false)
        {
            StartProgram();
            if (signedIn)
            {
                SignIn("hero", "hero123");
                // Waits for the main square, so that signing in has finished before the window
                // opens.
                RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare);
            }
            Ask<IUiManager>().OpenArbitraryUi(Uis.Settings);
            Frames(1);
        }

        private static bool IsOn(string setting) => EngineLoop.FindPath(Window + setting + "/toggle").GetComponent<Toggle>().isOn;

        private static float Value(string setting) => EngineLoop.FindPath(Window + setting + "/slider").GetComponent<Slider>().value;

        [Fact]
        public void TheWidgetsChangeTheirSettingsWhichTheNextStartShows()
        {
            OpenSettings();
            Assert.False(IsOn("Music"));
            Command($"click {Window}Music/toggle");
            // The type command sets the slider's value, which is written to MusicVolume.
            Command($"type {Window}MusicVolume/slider 0.25");
            Assert.True(Ask<ISettings>().GetSetting(BoolSettings.Music));
            Assert.Equal(0.25f, Ask<ISettings>().GetSetting(FloatSettings.MusicVolume));
            // Toggling also plays the toggle click sound through the shared sound source.
            Assert.Contains(SoundFile.ToggleButtonClick.ToString(), EngineLoop.FindPath("SoundSource").GetComponent<AudioSource>().PlayedOneShots.Select(clip => clip.name));

            // A fresh start shows the values that were saved: Music on, Sounds still off, and the
            // music volume at 0.25.
            OpenSettings();
            Assert.Equal((true, false, 0.25f), (IsOn("Music"), IsOn("Sounds"), Value("MusicVolume")));
        }

        [Fact]
        public void ResetAllAsksFirstAndTheWidgetsFollowTheReset()
        {
            // The prompt's texts come from the localization, which is loaded once signed in.
            OpenSettings(signedIn: true);
            Command($"click {Window}Sounds/toggle");
            Command($"type {Window}SoundsVolume/slider 0.5");
            Command($"click {Window}ResetAll");
            // Clicking the prompt's shade cancels it, so Sounds stays on.
            Command("click UI/overlayContainer/Shade(Clone)");
            Assert.True(IsOn("Sounds"));

            Command($"click {Window}ResetAll");
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            // Confirming resets every setting: Sounds off, its volume 0, and MouseSensitivity back
            // to 1. The widgets show the same values.
            Assert.Equal((false, 0f), (IsOn("Sounds"), Value("SoundsVolume")));
            Assert.False(Ask<ISettings>().GetSetting(BoolSettings.Sounds));
            Assert.Equal(1f, Ask<ISettings>().GetSetting(FloatSettings.MouseSensitivity));
        }
    }
}
