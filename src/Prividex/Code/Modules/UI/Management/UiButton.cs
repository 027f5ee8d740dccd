using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Management
{
    /// <summary>
    /// A button that names the window it opens; UiManager.HandleUiButtonClick reads it.
    /// </summary>
    public class UiButton : MonoBehaviour
    {
        [SerializeField] private Uis ui;

        public Uis Ui => ui;
    }
}
