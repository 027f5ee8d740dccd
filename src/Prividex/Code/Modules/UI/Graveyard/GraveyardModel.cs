/*
 * Holds a fee, a seconds count, a play-with-death flag and two link strings for the UI. Each of
 * the three value properties raises its own change event only when a setter receives a value
 * different from the stored one, so listeners react to real changes only. Fee and SecondsLeft can
 * only be set inside the assembly, while CanPlayWithDeath is publicly settable.
 */
using System;

namespace Prividex.Code.Modules.UI.Graveyard
{
    internal class GraveyardModel
    {
        public event Action OnSecondsLeftChange;
        public event Action OnFeeChange;
        public event Action OnCanPlayWithDeathValueChange;

        public string BuyoutLink { get; internal set; }

        public string PlayWithDeathLink { get; internal set; }


        public int Fee
        {
            get => fee;
            internal set
            {
                // Assigning the current value is silent: setting Fee to 0 on a new model raises
                // nothing, because the field starts at 0.
                if (value != fee)
                {
                    fee = value;
                    OnFeeChange?.Invoke();
                }
            }
        }


        public int SecondsLeft
        {
            get => secondsLeft;
            internal set
            {
                if (value != secondsLeft)
                {
                    secondsLeft = value;
                    OnSecondsLeftChange?.Invoke();
                }
            }
        }


        public bool CanPlayWithDeath
        {
            get => canPlayWithDeath;
            set
            {
                if (value != canPlayWithDeath)
                {
                    canPlayWithDeath = value;
                    OnCanPlayWithDeathValueChange?.Invoke();
                }
            }
        }


        int secondsLeft = 0;
        int fee = 0;
        bool canPlayWithDeath = false;
    }
}
