/*
 * Cursor kinds as an int enum in which several names alias earlier values.
 */
namespace Prividex.Code.Common.EnumsAndConstants
{
    /// <summary>
    /// Order fixes each cursor's numeric value.
    /// </summary>
    public enum MouseCursors
    {
        Unset,
        Target,
        Pointer,
        TextBlack,
        TextWhite,
        ResizeHorizontal,
        ResizeVertical,
        ResizeDiagonalNWSE,
        ResizeDiagonalSWNE,
        Default = Unset,
        TargetingBox = Target,
        SizeHorizontal = ResizeHorizontal,
        SizeVertical = ResizeVertical,
        SizeTopLeftBottomRight = ResizeDiagonalNWSE,
        SizeTopRightBottomLeft = ResizeDiagonalSWNE,
        /// <summary>
        /// Regular is 9, one past the last resize code.
        /// </summary>
        Regular = ResizeDiagonalSWNE + 1,
        RegularCursor,
        GunGreenQuarter,
        Link = Pointer,
        /// <summary>
        /// Counting resumes after Link, which is 2, so Heal is 3 and HELP is 4, the same values as
        /// TextBlack and TextWhite.
        /// </summary>
        Heal,
        HELP,
        Grab = Pointer,
    }
}
