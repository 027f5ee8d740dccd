/*
 * A display object subclass that declares no members of its own.
 */
using UnityEngine;

namespace FlashSubstitutes.flash.display
{
    public class FlashInteractiveObject : FlashDisplayObject
    {
    }
}
