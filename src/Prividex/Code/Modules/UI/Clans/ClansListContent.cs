/*
 * Shows the list of clans with a name search and human/dwarf race filters. Start resolves
 * services, presets the race toggles to the current player's race and hooks all three controls to
 * UpdateBarsActivity. OnLocalizationDone captures the localized found-count template. Once both
 * have happened, CheckAndProceed fetches the clan list and OnDataLoaded spawns one
 * ClansListItemRenderer per clan and wires its mail and info buttons. UpdateBarsActivity then
 * shows or hides each bar and writes how many remain visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ZenbeRix.Mail.Scripts;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Clans
{
    internal class ClansListContent : MonoBehaviour, ILocalizationDoneResponder
    {
        #region Serialized fields

        [SerializeField]
        AbstractConvergence convergence;
        [SerializeField]
        TextMeshProUGUI foundCountField;
        [SerializeField]
        TMP_InputField searchInput;
        [SerializeField]
        Toggle humanFilterToggle;
        [SerializeField]
        Toggle dwarfFilterToggle;
        [SerializeField]
        ClansListItemRenderer clansListItemPrefab;
        [SerializeField]
        Transform clanListItemsContainer;
        [SerializeField] 
        ClansInstance clansInstance;

        #endregion

        #region Fields

        // localization related fields;
        bool isLocalizationDone;
        bool isStarted;
        IGlobalPreloader preloader;
        IMainHostNameProvider hostNameProvider;
        IXmlLoader dataLoader;
        IGameModelProvider gameModelProvider;
        IMessageDisplay messageDisplay;

        // all clan entries;
        List<ClansListItemRenderer> clanBars;

        // it's easier to replace this text for the whole localized text during the found count update than to write separate localizations
        string foundCountFormat;

        #endregion

        #region Unity events

        void Start()
        {
            clanBars = new List<ClansListItemRenderer>();
            preloader = convergence.Ask<IGlobalPreloader>();
            hostNameProvider = convergence.Ask<IMainHostNameProvider>();
            dataLoader = convergence.Ask<IXmlLoader>();
            gameModelProvider = convergence.Ask<IGameModelProvider>();
            messageDisplay = convergence.Ask<IMessageDisplay>();
            
            Races myRace =  convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().Race;
            // SetIsOnWithoutNotify sets the initial filter without firing onValueChanged, so no
            // filtering runs before bars exist. For a race that is neither human nor dwarf, both
            // toggles start off and all races show.
            humanFilterToggle.SetIsOnWithoutNotify(myRace == Races.Human);
            dwarfFilterToggle.SetIsOnWithoutNotify(myRace == Races.Dwarf);
            humanFilterToggle.onValueChanged.AddListener(x => UpdateBarsActivity());
            dwarfFilterToggle.onValueChanged.AddListener(x => UpdateBarsActivity());
            
            searchInput.onValueChanged.AddListener(x => UpdateBarsActivity());

            isStarted = true;
            CheckAndProceed();
        }

        #endregion

        #region Implementation of ILocalizationDoneResponder

        public void OnLocalizationDone()
        {
            // At this point the field holds its localized text, which is kept as a template
            // containing %VALUE%. The placeholder is blanked until a count is known.
            foundCountFormat = foundCountField.text;
            foundCountField.text = foundCountFormat.Replace("%VALUE%", "");
            isLocalizationDone = true;
            CheckAndProceed();
        }

        #endregion

        #region Utils and controlling methods

        void CheckAndProceed()
        {
            // Start and localization may finish in either order, and loading begins once both are
            // true.
            if (!isStarted || !isLocalizationDone) return;
            MakeEverything();
        }

        void MakeEverything()
        {
            preloader.LoadBegin();
            
            // The clans URL is the main host plus the game model's ClanLink, and a t=clans_list
            // entry is passed as custom data to the loader.
            string loadingUrl = hostNameProvider.GetMainHostUrl() + gameModelProvider.GetGameModel().ClanLink;
            
            var custom = new Dictionary<string, string>
                         {
                             { "t", "clans_list" }
                         };
            
            // Both callbacks end the preloader started above. On failure, no bars are created.
            dataLoader.FetchAsync(loadingUrl, custom, OnDataLoaded, error =>
                                                                    {
                                                                        preloader.LoadEnd();
                                                                        messageDisplay.ShowConnectionErrorMessage();
                                                                    });
        }

        void UpdateBarsActivity()
        {
            foreach (ClansListItemRenderer clanBar in clanBars)
            {
                // Case-insensitive substring match, so an empty search text matches every title.
                bool nameIsOk = clanBar.Title.ToLowerInvariant().Contains(searchInput.text.ToLowerInvariant());
                // With neither race toggle on, all races pass; otherwise a bar passes only if its
                // race's toggle is on. For example, a dwarf clan is hidden when only the human
                // toggle is on.
                bool raceIsOk = (!humanFilterToggle.isOn && !dwarfFilterToggle.isOn) ||
                                (clanBar.Race == Races.Human && humanFilterToggle.isOn) ||
                                (clanBar.Race == Races.Dwarf && dwarfFilterToggle.isOn);
                clanBar.SetActive(nameIsOk && raceIsOk);
            }
            
            // Counts bars whose object is active. For example, with the template "Found: %VALUE%"
            // and 3 visible bars, the field reads "Found: 3".
            foundCountField.text = foundCountFormat.Replace("%VALUE%", clanBars.FindAll(bar => bar.IsActive).Count.ToString());
        }

        #endregion

        #region Data response and ui updates

        void OnDataLoaded(XDocument xDocument)
        {
            preloader.LoadEnd();
            
            var root = xDocument.Root;
            
            if (root == null)
            {
                throw new Exception("Clans List document root is null, sorry.");
            }
            
            // A missing clans element is not an error: no bars are added and the count is still
            // updated.
            var clansElements = root.Element("clans")?.Elements("clan").ToList();
            if (clansElements != null)
            {
                foreach (XElement clansElement in clansElements)
                {
                    var clanBar =  Instantiate(clansListItemPrefab, clanListItemsContainer, false);
                    clanBar.Run(clansElement);
                    // The mail writer is resolved at click time and opened for the clan owner's
                    // nick.
                    clanBar.OnMailButtonTrigger += () => convergence.Ask<MailWriteLetterStarter>().Show(true, clanBar.ClanOwnerNick);
                    clanBar.OnClanInfoButtonTrigger += () => clansInstance.ShowClanInfo(clanBar.ClanId);
                    // The clan's url attribute is passed to the open-url helper with the target
                    // "_blank". Run has already hidden the button when the url is blank.
                    clanBar.OpenUrlButtonWorkaround.SetUrl(clansElement.Attribute("url")?.Value, "_blank");
                    clanBars.Add(clanBar);
                }
            }
            
            // Applies the current search and race filters to the new bars and fills in the count.
            UpdateBarsActivity();
        }

        #endregion
    }
}
