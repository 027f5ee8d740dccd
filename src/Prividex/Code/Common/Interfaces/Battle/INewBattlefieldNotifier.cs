using System;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Raised with the battlefield object once it is made.
    /// </summary>
    public interface INewBattlefieldNotifier {
        event Action<GameObject> OnNewBattlefield;
    }
}
