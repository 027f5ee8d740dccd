/*
 * Sets the super and regular mouse cursors and reads back the current super cursor. Only setting
 * the super cursor returns a bool.
 */
using Prividex.Code.Common.EnumsAndConstants;


namespace Prividex.Code.Common.Interfaces {
    public interface IMouseCursorController {
        bool SetSuperCursorTo(MouseCursors mouseCursor);
        void SetRegularCursorTo(MouseCursors mouseCursor);
        
        MouseCursors GetCurrentSuperCursor();

    }
}
