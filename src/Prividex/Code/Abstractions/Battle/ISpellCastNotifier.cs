/*
 * Raises OnSpellCast with the SpellCastData of a cast.
 */
using System;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Abstractions.Battle
{
    public interface ISpellCastNotifier
    {
        event Action<SpellCastData> OnSpellCast;
    }
}
