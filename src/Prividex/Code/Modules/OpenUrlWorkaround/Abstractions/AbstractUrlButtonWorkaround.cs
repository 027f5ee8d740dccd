/*
 * Abstract Unity component implementing two same-named URL-button interfaces from different
 * namespaces; subclasses must supply how a URL and target are set and cleared.
 */
using UnityEngine;

namespace Prividex.Code.Modules.OpenUrlWorkaround.Abstractions
{
    public abstract class AbstractUrlButtonWorkaround : MonoBehaviour, Prividex.Code.Common.Abstractions.OpenUrlWorkaround.IOpenUrlButtonWorkaround,
        Prividex.Code.Common.Interfaces.OpenUrlWorkaround.IOpenUrlButtonWorkaround
    {
        public abstract void SetUrl(string url, string target);
        public abstract void Clear();
    }
}
