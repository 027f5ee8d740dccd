/*
 * Raised with the data of an ability animation that is to be played now.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IPlayAbilityAnimationInstructor {
        event Action<PlayAnimationData> OnPlayAnimationInstruction;
    }
}
