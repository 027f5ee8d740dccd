/*
 * A container that carries a Graphics field for vector drawing calls.
 */
using UnityEngine;

namespace FlashSubstitutes.flash.display
{
    public class FlashSprite : FlashDisplayObjectContainer
    {
        public FlashGraphics Graphics;
    }
}
