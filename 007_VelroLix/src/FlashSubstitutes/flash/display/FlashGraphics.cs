namespace FlashSubstitutes.flash.display
{
    /// <summary>
    /// Has no members; it exists only to type FlashSprite.Graphics.
    /// </summary>
    public class FlashGraphics
    {
    }
}
