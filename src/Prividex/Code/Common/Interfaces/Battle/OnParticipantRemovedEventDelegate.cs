/*
 * Signature for a participant removal: the removed model and a flag telling whether the removal is
 * immediate.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void OnParticipantRemovedEventDelegate(IOneBattleParticipantModel participantModel, bool immediate);
}
