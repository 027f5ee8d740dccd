/*
 * Base class whose virtual hooks for creation, click, resize and removal from stage all have empty
 * bodies, so a subclass may override only the ones it needs.
 */
using FlashSubstitutes.flash.events;

namespace VelroLix.FlashRewrittenClassStructure.mx
{
    public class MXModule
    {
        protected virtual void creationComplete()
        {
        }

        protected virtual void onClick(FlashEvent e)
        {
        }

        protected virtual void resizeHandler(FlashEvent e)
        {
        }

        protected virtual void removedFromStageHandler(FlashEvent e)
        {
        }
    }
}
