/*
 * Reacts to a server instruction to play an animation, given that animation's data.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattlePlayAnimationInstructionResponder {
        void RespondToPlayAnimationInstruction(PlayAnimationData playAnimationData);
    }
}
