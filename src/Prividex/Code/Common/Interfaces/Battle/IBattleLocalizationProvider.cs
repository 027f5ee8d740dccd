/*
 * Returns text for an enum key. The value argument is optional and defaults to null.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleLocalizationProvider {
        String GetText(Enum key, String value = null);
    }
}
