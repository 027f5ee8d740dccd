/*
 * Empty base class for each kind of change within a field-changed event.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public abstract class AbstractFieldChange
    {
    }
}
