/*
 * Walks a display object tree depth-first and applies a callback to each node, the root included.
 */
using FlashSubstitutes.flash.display;

using System;

using UnityEngine;

namespace VelroLix
{
    public class FUtils
    {
        public static void processForAllChildrenTree(FlashDisplayObject mc, System.Action<FlashDisplayObject> func)
        {
            // A simple button's up, over and down states are walked before the button itself, so
            // their subtrees receive the callback first.
            if (mc is FlashSimpleButton)
            {
                var btn = (FlashSimpleButton)mc;
                processForAllChildrenTree(btn.upState, func);
                processForAllChildrenTree(btn.overState, func);
                processForAllChildrenTree(btn.downState, func);
            }
            // A null node is skipped at any depth, which also covers button states that are unset.
            if (mc != null)
                func(mc);

            if (mc is FlashDisplayObjectContainer)
            {
                var flashDisplayObjectContainer = (FlashDisplayObjectContainer)mc;
                for (int i = 0; i < flashDisplayObjectContainer.numChildren; i++)
                {
                    var child = flashDisplayObjectContainer.getChildAt(i);
                    processForAllChildrenTree(child, func);
                }
            }
        }
    }
}
