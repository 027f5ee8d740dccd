/*
 * Exposes a CharacterInfoInvoker value, from the character info enums and constants, as a
 * read-only property.
 */
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;

namespace Prividex.Code.Common.Interfaces.UI.CharacterInfo
{
    public interface ICharacterInfoInstanceInvokerProvider
    {
        CharacterInfoInvoker Invoker { get; }
    }
}
