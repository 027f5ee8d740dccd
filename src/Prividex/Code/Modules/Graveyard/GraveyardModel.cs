namespace Prividex.Code.Modules.Graveyard
{
    /// <summary>
    /// Model part of MVP pattern for graveyard page
    /// </summary>
    internal class GraveyardModel
    {
        /// <summary>
        /// Payment link to buy action for making Zombie alive
        /// </summary>
        public string BuyoutLink { get; internal set; }

        /// <summary>
        /// Payment link to Play With Death game
        /// </summary>
        public string PlayWithDeathLink { get; internal set; }

        /// <summary>
        /// Starts at 0, so assigning 0 first does not raise OnFeeChange.
        /// </summary>
        private int fee;
        /// <summary>
        /// Fee for buyout action
        /// </summary>
        public int Fee
        {
            get => fee;
            internal set
            {
                // Listeners are notified only on a real change; assigning the same fee again is
                // silent.
                if (value == fee) return;
                fee = value;
                // Raised after the field is stored, so handlers reading Fee see the new value.
                OnFeeChange?.Invoke();
            }
        }
        /// <summary>
        /// OnChange event for Fee field
        /// </summary>
        public event System.Action OnFeeChange;

        /// <summary>
        /// Starts at 0, so a countdown that sets 0 first raises no event.
        /// </summary>
        private int secondsLeft;
        /// <summary>
        /// Time in seconds for timer
        /// </summary>
        public int SecondsLeft
        {
            get => secondsLeft;
            internal set
            {
                // Each distinct second raises one OnSecondsLeftChange; repeated values do not.
                if (value == secondsLeft) return;
                secondsLeft = value;
                OnSecondsLeftChange?.Invoke();
            }
        }
        /// <summary>
        /// OnChange event for SecondsLeft field
        /// </summary>
        public event System.Action OnSecondsLeftChange;

        private bool canPlayWithDeath;
        /// <summary>
        /// Is possible to play with Death
        /// </summary>
        public bool CanPlayWithDeath
        {
            get => canPlayWithDeath;
            // Unlike Fee and SecondsLeft, this setter is public, so code outside the assembly can
            // change it and raise the event.
            set
            {
                if (value == canPlayWithDeath)
                    return;

                canPlayWithDeath = value;
                OnCanPlayWithDeathValueChange?.Invoke();
            }
        }
        /// <summary>
        /// OnChange event for CanPlayWithDeath field
        /// </summary>
        public event System.Action OnCanPlayWithDeathValueChange;
    }
}
