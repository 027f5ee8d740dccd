/*
 * Looks up text by an enum key, with an optional value that defaults to null.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleLocalizationProvider
    {
        string GetText(Enum key, string value = null);
    }
}
