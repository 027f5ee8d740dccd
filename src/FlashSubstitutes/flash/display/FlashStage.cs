/*
 * A container that also stores the stage width and height.
 */
namespace FlashSubstitutes.flash.display
{
    public class FlashStage : FlashDisplayObjectContainer
    {
        public int StageHeight;
        public int StageWidth;
    }
}
