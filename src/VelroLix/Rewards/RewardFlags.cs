using System;

namespace VelroLix.Rewards
{
    /// <summary>
    /// A medal's flags, the number the shop sends in "flags".
    /// </summary>
    [Flags]
    public enum RewardFlags
    {
        None = 0,
    }
}
