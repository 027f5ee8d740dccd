/*
 * Raises a bool event carrying the result of each battle state check.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IBattleCheck
    {
        event Action<bool> OnBattleStateCheck;
    }
}
