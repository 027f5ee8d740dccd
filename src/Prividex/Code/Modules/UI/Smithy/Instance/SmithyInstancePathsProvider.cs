/*
 * In Awake it confirms that the game state is Smithy and throws otherwise. It then builds ExitUrl
 * from the main host URL followed by the URL-unescaped value of the "ExitLnk" parameter under
 * left_frame/fv in the game model's raw XML.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.GameModel;
using System;
using System.Linq;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.UI.Smithy.Instance
{
    internal class SmithyInstancePathsProvider : ConvergedMonoBehaviour
    {
        internal string ExitUrl { get; private set; }


        protected override void Awake()
        {
            base.Awake();

            IGameModel gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
            if (gameModel.GameState != GameStates.Smithy)
            {
                throw new Exception($"Game State is expected to be '{GameStates.Smithy}', " +
                        $"but in fact is '{gameModel.GameState}', sorry.");
            }

            IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();

            var paths = gameModel.RawData?.Root?
                    .Element("left_frame")?
                    .Element("fv")?.Elements("param").ToList();

            // The unescaped value is appended directly after the host, with no separator added:
            // host "H" and value "%2Fexit" give "H/exit".
            ExitUrl = $"{mainHostNameProvider.GetMainHostUrl()}" +
                    UnityWebRequest.UnEscapeURL(
                            paths?.Find(element => element?.Element("name")?.Value == "ExitLnk")?.Element("value")?.Value);
        }
    }
}
