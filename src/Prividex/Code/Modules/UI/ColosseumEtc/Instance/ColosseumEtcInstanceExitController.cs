/*
 * Handles the window's close request, gated by a flag that AllowExit and DisallowExit set together
 * with the close button's visibility. It registers itself in MainConvergence on Awake so other
 * parts can find it. A permitted close fetches the exit URL. A response whose root error attribute
 * is "0" triggers a game-state check; anything else is shown as a message.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance
{
  internal class ColosseumEtcInstanceExitController : MonoBehaviour, ICloseCallUiResponder
  {
    [SerializeField]
    private GameObject closeButton;
    private IXmlLoader xmlLoader;
    private ColosseumEtcInstancePathsProvider paths;
    /// <summary>
    /// False until AllowExit runs, so close calls are ignored by default.
    /// </summary>
    private bool isExitAllowed;

    private void Awake() => MainConvergence.Register(this);

    private void OnDestroy() => MainConvergence.Unregister(this);

    private void Start()
    {
      this.xmlLoader = MainConvergence.Ask<IXmlLoader>();
      this.paths = MainConvergence.Ask<ColosseumEtcInstancePathsProvider>();
    }

    public void RespondToCloseCall()
    {
      if (!this.isExitAllowed)
        return;
      this.xmlLoader.FetchAsync(this.paths.ExitUrl, xDocument =>
      {
        // A missing document or attribute gives null, which is not "0" and so goes to the message
        // display.
        string error = xDocument?.Root?.Attribute("error")?.Value;
        if (error == "0")
        {
          MainConvergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
        }
        else
        {
          IMessageDisplay messageDisplay = MainConvergence.Ask<IMessageDisplay>();
          
          messageDisplay.ShowMessage(error);
        }
      }, error => Debug.LogError("Could not exit ColosseumEtc, sorry. Error: " + error));
    }

    internal void AllowExit()
    {
      this.isExitAllowed = true;
      this.closeButton.SetActive(true);
    }

    internal void DisallowExit()
    {
      this.isExitAllowed = false;
      this.closeButton.SetActive(false);
    }
  }
}
