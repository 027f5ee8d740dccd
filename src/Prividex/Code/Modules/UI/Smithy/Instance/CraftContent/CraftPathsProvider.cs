/*
 * Reads the smithy's server endpoints once, in Awake, from the game model's raw XML and exposes
 * them as read-only strings. It fetches the game model from the convergence registry and throws
 * unless the state is the smithy one. It then walks root, left_frame, fv and the param elements,
 * finds each param by its name child, and takes that param's value child through
 * UnityWebRequest.UnEscapeURL. The four recipe-list URLs share one base value and differ only in
 * the query parts appended to it. The ping URL is built from the main host name instead, so
 * consumers must read these properties only after Awake has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine.Networking;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
    internal class CraftPathsProvider : ConvergedMonoBehaviour
    {
        internal string RegularRecipesListUrl { get; private set; }
        internal string RegularRecipesListAfterFinishUrl { get; private set; }
        internal string ClanRecipesListUrl { get; private set; }
        internal string ClanRecipesListAfterFinishUrl { get; private set; }
        internal string RecipeFavoriteUrl { get; private set; }
        internal string StartCraftUrl { get; private set; }
        internal string StopCraftUrl { get; private set; }
        internal string DropProfessionUrl { get; private set; }
        internal string PingCraftUrl { get; private set; }
        internal string InstantCraftBuyUrl { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            IGameModel gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();

            // The endpoints are only read in the smithy state; any other state aborts Awake with an
            // exception instead of leaving empty paths.
            if (gameModel.GameState != GameStates.Smithy)
            {
                throw new Exception(
                    "Game State is expected to be '" +
                    GameStates.Smithy +
                    "', but in fact is '" +
                    gameModel.GameState +
                    "', sorry."
                    );
            }

            // Resolved before parsing, but only PingCraftUrl uses it.
            IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();

            // If any element on this chain is missing, the whole expression short-circuits to
            // null, and every Find below then yields null too.
            List<System.Xml.Linq.XElement> fastVariables = gameModel.RawData?.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList();

            // do not forget to UnEscape!
            RegularRecipesListUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "RecipeLnk_craft")?.Element("value")?.Value + "&for=not_clan");
            // Same base with "&buy=1" added, e.g. base "X" becomes "X&for=not_clan&buy=1" before
            // unescaping.
            RegularRecipesListAfterFinishUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "RecipeLnk_craft")?.Element("value")?.Value + "&for=not_clan&buy=1");
            ClanRecipesListUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "RecipeLnk_craft")?.Element("value")?.Value + "&for=clan");
            ClanRecipesListAfterFinishUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "RecipeLnk_craft")?.Element("value")?.Value + "&for=clan&buy=1");

            // Find returns the first param whose name matches, so any later duplicate of the same
            // name is ignored.
            RecipeFavoriteUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "FavoriteCraftLnk")?.Element("value")?.Value);
            StartCraftUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "ActionLnk_craft")?.Element("value")?.Value);
            StopCraftUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "StopCraftLnk")?.Element("value")?.Value);
            DropProfessionUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "ProfRemoveLnk")?.Element("value")?.Value);

            // Not read from the XML and not unescaped. The fixed path is joined directly to the
            // host URL with no separator added.
            PingCraftUrl = mainHostNameProvider.GetMainHostUrl() + "srv/user/bpxml?mode=craft_ping";
            InstantCraftBuyUrl = UnityWebRequest.UnEscapeURL(fastVariables?.Find(element => element?.Element("name")?.Value == "InstBuyCraftLnk")?.Element("value")?.Value);
        }
    }
}
