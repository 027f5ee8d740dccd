/*
 * Exposes the CharacterInfoInvoker value for this character info instance.
 */
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;

namespace Prividex.Code.Common.Abstractions.UI.CharacterInfo
{
    public interface ICharacterInfoInstanceInvokerProvider
    {
        CharacterInfoInvoker Invoker { get; }
    }
}
