/*
 * Hover component that shows the Pointer cursor by presetting the Cursor field the base class
 * applies.
 */
using Prividex.Code.Common;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Modules.MouseCursor
{
    internal class PointerMouseCursorBehaviour : AbstractMouseCursorBehaviour
    {
        internal PointerMouseCursorBehaviour()
        {
            Cursor = EnumsAndConstants.MouseCursors.Pointer;
        }
    }
}
