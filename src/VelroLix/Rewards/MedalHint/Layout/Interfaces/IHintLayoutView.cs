using UnityEngine;

namespace VelroLix.Rewards.MedalHint.Layout.Interfaces
{
    /// <summary>
    /// One section of a medal's hint: it shows its part of the medal and returns its size.
    /// </summary>
    public interface IHintLayoutView
    {
        Vector2 SetModel(Medal medal, bool readOnly);
    }
}
