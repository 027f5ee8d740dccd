/*
 * Empty base for custom server messages, which are themselves a kind of field change.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage
{
    public abstract class AbstractCustomServerMessageData : AbstractFieldChange
    {
    }
}
