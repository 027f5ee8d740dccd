namespace FlashSubstitutes.flash.display
{
    /// <summary>
    /// A sprite with a timeline: the frame it shows and whether it plays (frames are not drawn here).
    /// </summary>
    public class FlashMovieClip : FlashSprite
    {
        public int currentFrame { get; private set; } = 1;
        public bool isPlaying { get; private set; } = true;

        public void stop() => isPlaying = false;

        public void gotoAndStop(int frame)
        {
            currentFrame = frame;
            stop();
        }
    }
}
