namespace FlashSubstitutes.flash.display
{
    public class FlashDisplayObjectContainer : FlashInteractiveObject
    {
        /// <summary>
        /// Private setter: code outside this class can read it but not change it.
        /// </summary>
        public int numChildren { get; private set; }
    }
}
