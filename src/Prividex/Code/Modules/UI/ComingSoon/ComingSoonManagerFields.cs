using Prividex.Code.Common.Interfaces.UI.ComingSoon;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ComingSoon
{
    /// <summary>
    /// The half of ComingSoonManager that the part lacks: the text set in the scene and the
    /// interface its callers ask for.
    /// </summary>
    public partial class ComingSoonManager : IComingSoonManager
    {
        [SerializeField] private string text;
    }
}
