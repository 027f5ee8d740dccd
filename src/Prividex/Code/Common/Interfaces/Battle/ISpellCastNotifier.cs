/*
 * Raises an event carrying the data of a cast spell.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface ISpellCastNotifier {
        event Action<SpellCastData> OnSpellCast;
    }
}
