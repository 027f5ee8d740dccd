/*
 * Shows a clan's member list, grouped under grade headings, with a search box that filters by
 * nickname. Loading starts only once Awake has run, localization is done and ShowClanRoster has
 * supplied a clan id. While the object is disabled, a reload is deferred by marking the view
 * dirty, and OnEnable performs it. MakeEverything tears down the current rows and posts a
 * "usr_list" request; FetchLoaderDataHandler builds grade bars and member rows from the reply.
 * Kick, quit and change-grade actions go through Send. On success, Send reloads the roster and
 * refreshes the clan info panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Prividex.Code.Modules.UI.Clans
{
  internal class ClanRosterSubContent : MonoBehaviour,
                                        ILocalizationDoneResponder
  {
    [SerializeField] private AbstractConvergence convergence;

    [SerializeField] private ClanRosterMemberGradeBar memberGradeBarPrefab;
    [SerializeField] private Transform memberGradesContainer;
    [SerializeField] private ClanRosterMemberRenderer memberBarPrefab;
    [SerializeField] private TMP_InputField searchInput;
    [SerializeField] private ClanInfoContent clanInfo;

    private bool isLocalizationDone;
    private bool isRunning;
    /// <summary>
    /// Grade id to its heading bar. Member rows are instantiated under these bars, so destroying a
    /// bar also removes its rows.
    /// </summary>
    private Dictionary<string, ClanRosterMemberGradeBar> gradeIdToBar;
    private List<XElement> memberDatas;
    private List<ClanRosterMemberRenderer> memberBars;
    private IUiManager uiManager;
    private IGlobalPreloader preloader;
    private IXmlLoader dataLoader;
    private IMessageDisplay messageDisplay;
    private IMainHostNameProvider hostnameProvider;
    private IGameModelProvider gameModelProvider;
    private ICurrentPlayerModelProvider currentPlayerModelProvider;
    private IRawLocalizationDataProvider localizations;
    /// <summary>
    /// Stays null until ShowClanRoster is called, which keeps CheckAndProceed from loading.
    /// </summary>
    private string clanId;
    /// <summary>
    /// True while a roster fetch holds the global preloader, so a restart can release it exactly
    /// once.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Set when a reload was requested while disabled; OnEnable consumes it.
    /// </summary>
    private bool isDirty;
    private bool isEnabled;
    private ICharacterInfoLauncher characterInfoLauncher;

    private void Awake()
    {
      gradeIdToBar = new Dictionary<string, ClanRosterMemberGradeBar>();
      memberBars = new List<ClanRosterMemberRenderer>();

      // Every edit to the search text re-filters the existing rows without fetching again.
      searchInput.onValueChanged.AddListener(_ => UpdateMembersList());

      uiManager = convergence.Ask<IUiManager>();
      preloader = convergence.Ask<IGlobalPreloader>();
      dataLoader = convergence.Ask<IXmlLoader>();
      messageDisplay = convergence.Ask<IMessageDisplay>();
      hostnameProvider = convergence.Ask<IMainHostNameProvider>();
      gameModelProvider = convergence.Ask<IGameModelProvider>();
      currentPlayerModelProvider = convergence.Ask<ICurrentPlayerModelProvider>();
      characterInfoLauncher = convergence.Ask<ICharacterInfoLauncher>();
      localizations = convergence.Ask<IRawLocalizationDataProvider>();
      isRunning = true;
      CheckAndProceed();
    }

    public void OnLocalizationDone()
    {
      isLocalizationDone = true;
      CheckAndProceed();
    }

    /// <summary>
    /// Runs the load only when all three conditions hold, whichever of Awake, OnLocalizationDone or
    /// ShowClanRoster arrives last.
    /// </summary>
    private void CheckAndProceed()
    {
      if (!isRunning ||
          !isLocalizationDone ||
          clanId == null)
      {
        return;
      }

      MakeEverything();
    }

    private void MakeEverything()
    {
      // Detaches the data handler from the loader before the rows are rebuilt.
      dataLoader.RemoveSuccessHandler(FetchLoaderDataHandler);
      // Copies the values to a list before destroying each bar; the member rows go with their
      // parent bars, which is why memberBars is just cleared.
      gradeIdToBar.Values.ToList().ForEach(gradeBar => Destroy(gradeBar.gameObject));
      gradeIdToBar.Clear();
      memberBars.Clear();

      // A fetch still in progress keeps the preloader active, so it is ended here before a new one
      // may begin.
      if (isLoading)
      {
        preloader.LoadEnd();
        isLoading = false;
      }
      if (!isEnabled)
      {
        isDirty = true;
      }
      else
      {
        isDirty = false;
        preloader.LoadBegin();
        isLoading = true;
        // The roster request goes to the main host plus the game model's ClanLink path, with the
        // list action and the clan id as form fields.
        var mainHostUrl = hostnameProvider.GetMainHostUrl() + gameModelProvider.GetGameModel()
                                                                               .ClanLink;
        var formData = new Dictionary<string, string>
        {
          {
            "t", "usr_list"
          },
          {
            "cln_id", clanId
          }
        };
        dataLoader.FetchAsync(mainHostUrl, formData, FetchLoaderDataHandler, FetchLoaderErrorHandler);
      }
    }

    /// <summary>
    /// Releases the preloader and shows a connection error; the existing rows are already gone and
    /// are not rebuilt here.
    /// </summary>
    private void FetchLoaderErrorHandler(string error)
    {
      preloader.LoadEnd();
      isLoading = false;
      messageDisplay.ShowConnectionErrorMessage();
    }

    private void FetchLoaderDataHandler(XDocument xDocument)
    {
      preloader.LoadEnd();
      isLoading = false;
      var root = xDocument.Root;
      if (root == null)
      {
        // A document without a root throws after the preloader has already been released.
        throw new Exception("Clan user list document root is null, sorry.");
      }
      var gradeDatas = root.Elements("grade").ToList();
      foreach (var gradeData in gradeDatas)
      {
        var gradeId = gradeData.Attribute("id")?.Value;
        if (gradeId == null)
        {
          // Every grade must have an id because it becomes a dictionary key; a duplicate id would
          // make Add throw.
          throw new Exception("Grade Id is null, sorry.");
        }
        var gradeBar = Instantiate(memberGradeBarPrefab, memberGradesContainer);
        gradeBar.Run(gradeData);
        gradeIdToBar.Add(gradeId, gradeBar);
      }
      // An unparsable or missing owner uid becomes 0, which then matches only a player id of 0.
      var ownerId = long.TryParse(root.Element("owner")
                                      ?.Attribute("uid")
                                      ?.Value,
                                  out var parsedOwnerUserId)
                      ? parsedOwnerUserId
                      : default;
      var myUserId = currentPlayerModelProvider.GetPlayerModel()
                                               .PlayerId;
      var isClanOwner = ownerId == myUserId;
      memberDatas = root.Elements("user").ToList();
      foreach (var gradeIdToBarPair in gradeIdToBar)
      {
        var gradeId = gradeIdToBarPair.Key;
        var gradeBar = gradeIdToBarPair.Value;
        // Members are placed under their grade's bar in the order of the grade elements. A user
        // whose grade matches no grade element gets no row.
        var membersInBar = memberDatas.FindAll(element => element.Attribute("grade")?.Value == gradeId).ToList();
        foreach (var memberData in membersInBar)
        {
          var memberBar = Instantiate(memberBarPrefab, gradeBar.MemberBarsContainer);
          // The viewer's own row is found by comparing parsed ids; an unparsable id becomes 0.
          var parsedMemberUserId = long.TryParse(memberData.Attribute("id")?.Value,
                                                 out var memberUserId)
                                     ? memberUserId
                                     : default;
          memberBar.Run(memberData,
                        isClanOwner,
                        parsedMemberUserId == myUserId);
          // The foreach variable is fresh on each pass, so each lambda keeps its own member
          // element.
          memberBar.OnChangeGradeButtonTrigger += () => HandleChangeGradeTrigger(memberData, gradeDatas);
          memberBar.OnQuitButtonTrigger += HandleQuitTrigger;
          memberBar.OnKickButtonTrigger += () => HandleKickTrigger(memberData);
          // Parsed again for the nick click; the result is 0 when the id does not parse.
          long.TryParse(memberData.Attribute("id")?.Value,
                        out var userId);
          memberBar.OnNickButtonTrigger += () =>
          {
            characterInfoLauncher.LaunchCharacterInfo(userId);
          };
          memberBars.Add(memberBar);
        }
      }
      // Applies the current search text to the freshly built rows.
      UpdateMembersList();
    }

    /// <summary>
    /// Asks for confirmation with the nick substituted into the localized text, then sends the
    /// dismiss action for that nick.
    /// </summary>
    private void HandleKickTrigger(XElement memberData)
    {
      convergence.Ask<IYesNoWindow>()
                 .Show(localizations.GetLocalizedString("Clan.ClanMembersView_member_del_confirm")
                                    .Replace("%name%",
                                             memberData.Attribute("nick")
                                                       ?.Value), localizations.GetLocalizedString("buttons.yes"),
                       localizations.GetLocalizedString("buttons.no"), () =>
                       {
                         var data = new Dictionary<string, string>
                         {
                           {
                             "xml", "1"
                           },
                           {
                             "obj_type", "17"
                           },
                           {
                             "obj_id", "4"
                           },
                           {
                             "acode", "clndism"
                           },
                           {
                             "param[nick]", memberData.Attribute("nick")
                                                      ?.Value
                           }
                         };
                         Send(data, () => messageDisplay.ShowMessage(localizations.GetLocalizedString("Clan.ClanMainView_member_del_suc")));
                       }, null);
    }

    /// <summary>
    /// After a successful leave, the current player's model is refreshed before the roster reloads.
    /// </summary>
    private void HandleQuitTrigger()
    {
      convergence.Ask<IYesNoWindow>()
                 .Show(localizations.GetLocalizedString("Clan.ClanMainView_leave_confirm"), localizations.GetLocalizedString("buttons.yes"),
                       localizations.GetLocalizedString("buttons.no"),
                       () =>
                       {
                         var data = new Dictionary<string, string>()
                         {
                           {
                             "xml", "1"
                           },
                           {
                             "obj_type", "17"
                           },
                           {
                             "obj_id", "4"
                           },
                           {
                             "acode", "clnlea"
                           }
                         };
                         Send(data, () =>
                         {
                           convergence.Ask<ICurrentPlayerModelUpdater>()
                                      .UpdateCurrentPlayerModel();
                         });
                       }, null);
    }

    /// <summary>
    /// Opens the grade dialog with this member and the full grade list. The dialog's callback sends
    /// the change action with the member's nick and the chosen grade id.
    /// </summary>
    private void HandleChangeGradeTrigger(XElement memberData, List<XElement> gradeDatas)
    {
      uiManager.OpenArbitraryUi(Uis.ClanMemberGradeChange)
               .GetComponent<ClanMemberGradeChange>()
               .Run(memberData, gradeDatas, grade =>
               {
                 var data = new Dictionary<string, string>
                 {
                   {
                     "xml", "1"
                   },
                   {
                     "obj_type", "17"
                   },
                   {
                     "obj_id", "4"
                   },
                   {
                     "acode", "clnchg"
                   },
                   {
                     "param[nick]", memberData.Attribute("nick")
                                              ?.Value
                   },
                   {
                     "param[grade]", grade
                   }
                 };
                 Send(data,
                      () => messageDisplay.ShowMessage(localizations.GetLocalizedString("Clan.ClanMainView_member_grade_change_suc")));
               });
    }

    /// <summary>
    /// Posts a clan action to action.php under the preloader and reads the reply root's "error"
    /// attribute.
    /// </summary>
    private void Send(Dictionary<string, string> formData, Action onSuccessCallback)
    {
      preloader.LoadBegin();
      var mainHostUrl = hostnameProvider.GetMainHostUrl() + "action.php";
      dataLoader.FetchAsync(mainHostUrl, formData, (XDocument xDocument) =>
      {
        preloader.LoadEnd();
        var error = xDocument?.Root?.Attribute("error")
                              ?.Value;
        // "0" means success: the callback runs first, then the roster reloads and the clan info
        // panel updates. Any other non-blank value is shown as the message; a missing or blank one
        // gets the generic unknown-error message.
        if (error == "0")
        {
          onSuccessCallback?.Invoke();
          MakeEverything();
          clanInfo.UpdateClanInfo();
        }
        else if (!string.IsNullOrWhiteSpace(error))
        {
          messageDisplay.ShowMessage(error);
        }
        else
        {
          messageDisplay.ShowUnknownErrorMessage();
        }
      }, _ =>
      {
        preloader.LoadEnd();
        messageDisplay.ShowConnectionErrorMessage();
      });
    }

    /// <summary>
    /// Case-insensitive substring match on the nickname; an empty search text matches every row.
    /// </summary>
    private void UpdateMembersList()
    {
      memberBars.ForEach(bar => bar.SetActive(bar.Nickname.ToLowerInvariant()
                                                  .Contains(searchInput.text.ToLowerInvariant())));
      foreach (var gradeBar in gradeIdToBar.Values)
      {
        // A grade heading stays visible only while at least one visible row has its grade id, so
        // fully filtered-out grades disappear.
        gradeBar.SetActive(memberBars.Any(bar => bar.IsActive && bar.GradeId == gradeBar.GradeId));
      }
    }

    internal void ShowClanRoster(string clanId)
    {
      this.clanId = clanId;
      CheckAndProceed();
    }

    /// <summary>
    /// Performs a reload deferred while disabled; clearing the flag first prevents running it
    /// twice.
    /// </summary>
    private void OnEnable()
    {
      isEnabled = true;
      if (isDirty)
      {
        isDirty = false;
        MakeEverything();
      }
    }

    private void OnDisable()
    {
      isEnabled = false;
    }
  }
}
