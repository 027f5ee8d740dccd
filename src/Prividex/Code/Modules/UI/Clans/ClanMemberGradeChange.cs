/*
 * Runs a dialog that lets the user pick a new grade for one clan member and hands the chosen grade
 * id to the caller's callback. Run stores the member and grade elements and sets the running flag,
 * and OnLocalizationDone sets the localization flag. Both call CheckAndProceed, which builds the
 * dialog only once both flags are set. It fills in the nickname and creates one toggle per grade,
 * skipping the member's current grade. Pressing the yes button requires exactly one selected
 * toggle. It then passes that toggle's grade id to the callback and closes the dialog; with any
 * other count it shows a localized prompt instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces;

namespace Prividex.Code.Modules.UI.Clans
{
  internal class ClanMemberGradeChange : MonoBehaviour, ILocalizationDoneResponder
  {
    [SerializeField] private AbstractConvergence convergence;

    [SerializeField] private TextMeshProUGUI messageField;
    [SerializeField] private ToggleGroup toggleGroup;
    [SerializeField] private Transform togglesContainer;
    [SerializeField] private ClanToggle togglePrefab;
    [SerializeField] private Button yesButton;

    /// <summary>
    /// Member element: its "nick" attribute fills the message and its "grade" attribute names the
    /// grade that gets no toggle.
    /// </summary>
    private XElement memberData;
    /// <summary>
    /// Grade elements whose "id" attribute is the grade id and whose text value is the label shown
    /// on the toggle.
    /// </summary>
    private List<XElement> gradeDatas;
    private ConfirmCallback confirmCallback;
    private bool isLocalizationDone;
    private bool isRunning;
    /// <summary>
    /// Maps each created toggle back to the grade id it stands for, so the yes handler can turn the
    /// selected toggle into a grade id.
    /// </summary>
    private Dictionary<Toggle, string> toggleToGrade;

    /// <summary>
    /// The dictionary and the yes listener are set up before CheckAndProceed, because building may
    /// happen here or later in OnLocalizationDone, whichever of the two comes last.
    /// </summary>
    internal void Run(XElement memberData, List<XElement> gradeDatas, ConfirmCallback confirmCallback)
    {
      this.memberData = memberData;
      this.gradeDatas = gradeDatas;
      this.confirmCallback = confirmCallback;
      toggleToGrade = new Dictionary<Toggle, string>();
      yesButton.onClick.AddListener(HandleYesButtonTrigger);
      isRunning = true;
      CheckAndProceed();
    }

    public void OnLocalizationDone()
    {
      isLocalizationDone = true;
      CheckAndProceed();
    }

    /// <summary>
    /// Builds the dialog only once both Run and localization have happened, so the message text
    /// holds its localized template before %NICK% is replaced.
    /// </summary>
    private void CheckAndProceed()
    {
      if (!isLocalizationDone ||
          !isRunning)
      {
        return;
      }

      // Replaces the placeholder in whatever text the field already holds; if the nick attribute
      // is missing, the value passed is null.
      messageField.text = messageField.text.Replace("%NICK%", memberData.Attribute("nick")?.Value);

      var memberGrade = memberData.Attribute("grade")?.Value;

      foreach (var gradeData in gradeDatas)
      {
        var gradeId = gradeData.Attribute("id")?.Value;
        // Example: with grades 1, 2 and 3 and a member whose grade is "2", toggles are made for 1
        // and 3 only. A grade with no id matches a member with no grade and is skipped.
        if (gradeId != memberGrade)
        {
          var toggle = Instantiate(togglePrefab, togglesContainer);
          toggle.ToggleItself.group = toggleGroup;
          toggle.LabelField.text = gradeData.Value;
          toggleToGrade.Add(toggle.ToggleItself, gradeId);
        }

        // Runs after each grade is handled, so no toggle starts out selected.
        toggleGroup.SetAllTogglesOff();
      }
    }

    private void HandleYesButtonTrigger()
    {
      // ToggleGroup.ActiveToggles yields the toggles in the group that are on. The callback fires
      // only when exactly one is on.
      var toggleCount = toggleGroup.ActiveToggles().Count();
      if (toggleCount == 1)
      {
        confirmCallback(toggleToGrade[toggleGroup.ActiveToggles().First()]);
        // The dialog closes itself through the UI manager by its type after handing over the
        // grade.
        var uiManager = convergence.Ask<IUiManager>();
        uiManager.CloseUiInstancesByType(Uis.ClanMemberGradeChange);
      }
      else
      {
        var localizationProvider = convergence.Ask<IRawLocalizationDataProvider>();
        var messageDisplay = convergence.Ask<IMessageDisplay>();
        messageDisplay.ShowMessage(localizationProvider.GetLocalizedString("Clan.SelectOneGrade"));
      }
    }

    internal delegate void ConfirmCallback(string grade);
  }
}
