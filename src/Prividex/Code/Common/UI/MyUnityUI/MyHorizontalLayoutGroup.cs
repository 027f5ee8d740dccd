/*
 * Lays children out in a row by running the base class's shared axis routines, with axis 0 for
 * width and axis 1 for height, passing false each time.
 */
namespace Prividex.Code.Common.UI.MyUnityUI
{
    using UnityEngine;

    [AddComponentMenu("Layout/My Horizontal Layout Group", 150)]
    public class MyHorizontalLayoutGroup : MyHorizontalOrVerticalLayoutGroup
    {
        protected MyHorizontalLayoutGroup()
        { }

        public override void CalculateLayoutInputHorizontal()
        {
            // Only the horizontal input pass calls the base method, and it does so before
            // measuring along axis 0; the vertical pass goes straight to axis 1.
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, false);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }
}
