/*
 * Exposes which PaperdollViews value the paperdoll currently shows.
 */
using Prividex.Code.Common.EnumsAndConstants.Paperdoll;

namespace Prividex.Code.Common.Abstractions.UI.Paperdoll
{
    public interface IPaperdoll
    {
        PaperdollViews CurrentView { get; }
    }
}
