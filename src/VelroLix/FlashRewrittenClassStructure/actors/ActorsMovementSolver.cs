/*
 * Declares an event dispatcher type for actor movement solving that has no members of its own.
 */
using FlashSubstitutes.flash.events;

namespace VelroLix.FlashRewrittenClassStructure.actors
{
    public class ActorsMovementSolver : FlashEventDispatcher
    {
    }
}
