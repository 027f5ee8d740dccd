namespace FlashSubstitutes.flash.display
{
    /// <summary>
    /// A sprite's vector drawing (FlashSprite.Graphics). Nothing is drawn here: the calls are accepted and kept
    /// nowhere.
    /// </summary>
    public class FlashGraphics
    {
        public void Clear()
        {
        }

        public void beginFill(uint color, float alpha = 1f)
        {
        }

        public void DrawRect(float x, float y, float width, float height)
        {
        }

        public void DrawRoundRect(float x, float y, float width, float height, float ellipseWidth, float ellipseHeight)
        {
        }

        public void EndFill()
        {
        }
    }
}
