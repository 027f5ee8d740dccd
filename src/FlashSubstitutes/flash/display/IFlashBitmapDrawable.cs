namespace FlashSubstitutes.flash.display
{
    /// <summary>The program's substitute for Flash's IBitmapDrawable: what a bitmap can be drawn from.</summary>
    public interface IFlashBitmapDrawable
    {
    }
}
