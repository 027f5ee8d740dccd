namespace FlashSubstitutes.flash.display
{
    /// <summary>
    /// Inherits FlashSprite unchanged, keeping a distinct type for code that expects it.
    /// </summary>
    public class FlashMovieClip : FlashSprite
    {
    }
}
