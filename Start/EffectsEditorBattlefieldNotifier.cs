using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// In the effects editor (016, a staff tool), the field the editor makes for a preview (which it tells its new
    /// battlefield's responders) reaches the effects' player as a new battlefield, as BattlefieldController tells it in a
    /// battle. No battle is ever over there.
    /// </summary>
    internal sealed class EffectsEditorBattlefieldNotifier : ConvergedMonoBehaviour, INewBattlefieldResponder, INewBattlefieldNotifier, IBattleOverNotifier
    {
        public event Action<GameObject> OnNewBattlefield;

        public event Action<BattleOverReasons> OnBattleOver { add { } remove { } }

        public void RespondToNewBattlefield(GameObject newBattlefield, IBattlefieldModel newBattlefieldModel, IAllBattleParticipantsModel allBattleParticipantsModel)
            => OnNewBattlefield?.Invoke(newBattlefield);
    }
}
