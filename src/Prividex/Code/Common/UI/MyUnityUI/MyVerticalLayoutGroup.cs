/*
 * Vertical variant of MyHorizontalOrVerticalLayoutGroup. Each layout pass calls the base class's
 * shared helpers with axis 0 for horizontal and 1 for vertical, and always passes true as the
 * second argument. Only the horizontal input pass runs the base CalculateLayoutInputHorizontal
 * first.
 */
namespace Prividex.Code.Common.UI.MyUnityUI
{
    using UnityEngine;

    /// <summary>Lays the children out top to bottom.</summary>
    [AddComponentMenu("Layout/My Vertical Layout Group", 151)]
    public class MyVerticalLayoutGroup : MyHorizontalOrVerticalLayoutGroup
    {
        protected MyVerticalLayoutGroup()
        { }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, true);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }
    }
}
