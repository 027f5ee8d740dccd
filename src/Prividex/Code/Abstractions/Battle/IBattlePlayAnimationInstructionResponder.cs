/*
 * Receives a PlayAnimationData instruction that arrived as a custom server message.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattlePlayAnimationInstructionResponder
    {
        void RespondToPlayAnimationInstruction(
            PlayAnimationData playAnimationData
        );
    }
}
