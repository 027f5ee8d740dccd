/*
 * A container exposing loader info that only this class can set.
 */
namespace FlashSubstitutes.flash.display
{
    public class FlashLoader : FlashDisplayObjectContainer
    {
        public FlashLoaderInfo ContentLoaderInfo { get; private set; }
    }
}
