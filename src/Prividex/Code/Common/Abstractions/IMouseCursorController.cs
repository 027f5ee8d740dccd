/*
 * Sets super or regular cursors from MouseCursors; only setting a super cursor returns a bool, and
 * the current super cursor is readable.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Abstractions
{
    public interface IMouseCursorController
    {
        bool SetSuperCursorTo(MouseCursors mouseCursor);
        void SetRegularCursorTo(MouseCursors mouseCursor);
        MouseCursors GetCurrentSuperCursor();
    }
}
