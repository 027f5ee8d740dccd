/*
 * Abstract LocationStateBase subclass that adds no members of its own.
 */
using UniRx;

namespace VelroLix
{
    public abstract class ValidationRoutineStateBase : LocationStateBase
    {

    }
}
