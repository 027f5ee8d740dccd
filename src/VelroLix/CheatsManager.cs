/*
 * Tracks typed letters and spaces and runs a configured action when the recent keystrokes end with
 * one of the listed commands. Each frame with a key press, the key is mapped to a lowercase
 * character and inserted at the front of a buffer, so the newest key is at index 0. The whole
 * cheat sheet is then checked in order. The first command that matches is published on
 * _cheatStrings, its UnityEvent is invoked, and the buffer is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{
    
    [Serializable]
    public class Cheat
    {
        /// <summary>
        /// Compared case-insensitively against the end of the typed text.
        /// </summary>
        public string Command;
        public UnityEngine.Events.UnityEvent Action;
    }

    public sealed class CheatsManager : FastUpdatableMonoBehaviour
    {
        private readonly List<char> _input = new List<char>();
        private const int _maxInputLength = 30;
        [SerializeField] private Cheat[] CheatSheet;
        [SerializeField] private StringReactiveStatelessValue _cheatStrings;

        private bool _pressed;

        protected override void FastUpdate()
        {
            base.FastUpdate();

            if (!Input.anyKeyDown) return;
            // Left and right mouse clicks count as anyKeyDown but are not recorded.
            if (Input.GetMouseButtonDown(0)) return;
            if (Input.GetMouseButtonDown(1)) return;

            // Keys outside the mapped set are still recorded, as '\0', which breaks any command
            // being typed across them.
            var lastInput = '\0';
            if (Input.GetKeyDown(KeyCode.Space)) lastInput = ' ';
            else if (Input.GetKeyDown(KeyCode.Backspace))
            {
                // Backspace removes index 0, the most recently typed character.
                if (_input.Count > 0) _input.RemoveAt(0);
                return;
            }
            else if (Input.GetKeyDown(KeyCode.A)) lastInput = 'a';
            else if (Input.GetKeyDown(KeyCode.B)) lastInput = 'b';
            else if (Input.GetKeyDown(KeyCode.C)) lastInput = 'c';
            else if (Input.GetKeyDown(KeyCode.D)) lastInput = 'd';
            else if (Input.GetKeyDown(KeyCode.E)) lastInput = 'e';
            else if (Input.GetKeyDown(KeyCode.F)) lastInput = 'f';
            else if (Input.GetKeyDown(KeyCode.G)) lastInput = 'g';
            else if (Input.GetKeyDown(KeyCode.H)) lastInput = 'h';
            else if (Input.GetKeyDown(KeyCode.I)) lastInput = 'i';
            else if (Input.GetKeyDown(KeyCode.J)) lastInput = 'j';
            else if (Input.GetKeyDown(KeyCode.K)) lastInput = 'k';
            else if (Input.GetKeyDown(KeyCode.L)) lastInput = 'l';
            else if (Input.GetKeyDown(KeyCode.M)) lastInput = 'm';
            else if (Input.GetKeyDown(KeyCode.N)) lastInput = 'n';
            else if (Input.GetKeyDown(KeyCode.O)) lastInput = 'o';
            else if (Input.GetKeyDown(KeyCode.P)) lastInput = 'p';
            else if (Input.GetKeyDown(KeyCode.Q)) lastInput = 'q';
            else if (Input.GetKeyDown(KeyCode.R)) lastInput = 'r';
            else if (Input.GetKeyDown(KeyCode.S)) lastInput = 's';
            else if (Input.GetKeyDown(KeyCode.T)) lastInput = 't';
            else if (Input.GetKeyDown(KeyCode.U)) lastInput = 'u';
            else if (Input.GetKeyDown(KeyCode.V)) lastInput = 'v';
            else if (Input.GetKeyDown(KeyCode.W)) lastInput = 'w';
            else if (Input.GetKeyDown(KeyCode.X)) lastInput = 'x';
            else if (Input.GetKeyDown(KeyCode.Y)) lastInput = 'y';
            else if (Input.GetKeyDown(KeyCode.Z)) lastInput = 'z';

            _input.Insert(0, lastInput);
            // Trims the buffer back to _maxInputLength entries after an insert.
            if (_input.Count > _maxInputLength) _input.RemoveAt(29);
            // Only the first matching cheat in array order runs, because of the break.
            foreach (var cheat in CheatSheet)
            {
                if (cheatComplies(_input, cheat.Command))
                {
                    _cheatStrings.Publish(cheat.Command);
                    cheat.Action.Invoke();
                    _input.Clear();
                    break;
                }
            }
        }

        /// <summary>
        /// Walks the buffer from the newest character, comparing input[i] with the command's
        /// character counted from its end. For example, with "fly" and the typed text "xfly", the
        /// buffer holds y, l, f, x. The comparison reaches command index 0 at i = 2 and returns
        /// true. The method returns false if the buffer runs out before the whole command is
        /// matched.
        /// </summary>
        private bool cheatComplies(List<char> input, string command)
        {
            for (var i = 0; i < input.Count; i++)
            {
                var commandIndex = command.Length - i - 1;
                var commandChar = char.ToLower(command[commandIndex]);
                var inputChar = char.ToLower(input[i]);
                if (inputChar != commandChar) return false;
                if (commandIndex == 0) return true;
            }
            return false;
        }
    }
}
