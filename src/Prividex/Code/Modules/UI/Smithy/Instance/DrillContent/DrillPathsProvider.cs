/*
 * Reads the drill list and drill action addresses from the game model's raw XML when the component
 * wakes. It looks under left_frame/fv for param elements whose name child matches a key, then
 * URL-unescapes each element's value child.
 */
using System;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent
{
    internal class DrillPathsProvider : ConvergedMonoBehaviour
    {
        internal string DrillListUrl { get; private set; }
        internal string DrillActionUrl { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            IGameModel gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
            // Only allowed while the game is in the smithy state; in any other state Awake throws.
            if (gameModel.GameState != GameStates.Smithy)
            {
                throw new Exception($"Game State is expected to be '{GameStates.Smithy}', but in fact is '{gameModel.GameState}', sorry.");
            }

            // Each null-conditional stops the chain at the first missing element, so a missing
            // section leaves the list null instead of throwing.
            var leftFrameElements = gameModel.RawData?.Root?.Element("left_frame")?.Element("fv")?.Elements("param")?.ToList();
            // Find returns the first param with this name; its value text is unescaped and stored.
            DrillListUrl = UnityWebRequest.UnEscapeURL(leftFrameElements?.Find(element => element?.Element("name")?.Value == "DrillLnk_incrustation")?.Element("value")?.Value);
            DrillActionUrl = UnityWebRequest.UnEscapeURL(leftFrameElements?.Find(element => element?.Element("name")?.Value == "ActionLnk_incrustation")?.Element("value")?.Value);
        }
    }
}
