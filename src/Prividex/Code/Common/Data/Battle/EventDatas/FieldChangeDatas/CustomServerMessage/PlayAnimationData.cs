/*
 * Custom server message giving an ability effect id and the user it applies to.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage
{
    public class PlayAnimationData : AbstractCustomServerMessageData
    {
        public int AbilityEffectId { get; set; }
        public int UserId { get; set; }
    }
}
