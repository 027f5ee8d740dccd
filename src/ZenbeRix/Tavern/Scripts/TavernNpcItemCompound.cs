/*
 * Fills one NPC row of the tavern list and handles its talk button. TavernNpcListCompound assigns
 * Npc and IsAlone right after instantiating the row. Start then fetches the services and renders
 * everything from the model in UpdateView. A click goes through the OnNpcButtonClick event to a
 * handler. The handler either sends the NPC's action request or asks TavernStarter to open that
 * NPC's dialog list.
 */
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Converged;
using System;
using System.Xml.Linq;
using UnityEngine;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using TMPro;


namespace ZenbeRix.Tavern.Scripts
{
    public class TavernNpcItemCompound : ConvergedMonoBehaviour
    {
        public delegate void OnNpcButtonClickDelegate();
        public event OnNpcButtonClickDelegate OnNpcButtonClick;

        public NpcModel Npc { get; set; }

        public bool IsAlone { get; set; }

        private TavernDataProvider dataProvider;
        private TavernNpcItemBindings bindings;
        private IRawLocalizationDataProvider localizations;
        private IGameStateChangeChecker gameStateChangeCheker;
        private IMessageDisplay messageDisplay;

        private void Start()
        {
            dataProvider = Convergence.Ask<TavernDataProvider>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            gameStateChangeCheker = Convergence.Ask<IGameStateChangeChecker>();
            bindings = GetComponent<TavernNpcItemBindings>();

            UpdateView();
        }

        private void UpdateView()
        {
            dataProvider.LoadTextureData(bindings.AvatarImage, "locations/npcs/" + Npc.Graphics);

            // With dialogs available, the icon follows the quest status. Without dialogs, the
            // icon's background object is hidden, which also hides the icon under it.
            if (Npc.DialogsAvail)
                bindings.NpcIcon.sprite = bindings.QuestIcons[Npc.QuestStatus - 1];
            else
                bindings.NpcIconBg.gameObject.SetActive(false);

            bindings.NameLabel.text = Npc.Title;

            // Both checks set the same colour. An NPC without dialogs, or one with an action, is
            // drawn in that colour, and any other NPC keeps the label's default colour.
            if (!Npc.DialogsAvail)
                bindings.NameLabel.color = new Color32(201, 155, 82, 255);

            if (!string.IsNullOrEmpty(Npc.Action))
                bindings.NameLabel.color = new Color32(201, 155, 82, 255);

            if (Npc.ActiveTo != 0)
            {
                // The Unix timestamp is converted to the device's local time before it is
                // formatted.
                DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(Npc.ActiveTo);
                DateTime dateTime = dateTimeOffset.LocalDateTime;

                string timeString = localizations.GetLocalizedString("tavern.time") + "\n";
                // Builds DD.MM.YYYY HH:MM with zero padding. Day 5 and minute 7 become "05" and
                // "07", and two-digit values pass through unchanged.
                timeString += dateTime.Day < 10 ? "0" + dateTime.Day.ToString() + "." : dateTime.Day.ToString() + ".";
                timeString += dateTime.Month < 10 ? "0" + dateTime.Month.ToString() + "." : dateTime.Month.ToString() + ".";
                timeString += dateTime.Year.ToString() + " ";
                timeString += dateTime.Hour < 10 ? "0" + dateTime.Hour.ToString() + ":" : dateTime.Hour.ToString() + ":";
                timeString += dateTime.Minute < 10 ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString();

                bindings.TimeTo.text = timeString;
            }

            // An action takes priority over dialogs for the button caption, matching the click
            // handler, which also checks Action first.
            if (!string.IsNullOrEmpty(Npc.Action))
                bindings.TalkButtonText.text = localizations.GetLocalizedString("tavern.enter");
            else
                bindings.TalkButtonText.text = localizations.GetLocalizedString("tavern.talk");

            // The button stays visible when the NPC has dialogs or an action, and is hidden only
            // when it has neither.
            if (!Npc.DialogsAvail && string.IsNullOrEmpty(Npc.Action))
                bindings.TalkButton.gameObject.SetActive(false);
            else
                bindings.TalkButton.gameObject.SetActive(true);

            bindings.TalkButton.onClick.RemoveAllListeners();
            bindings.TalkButton.onClick.AddListener(delegate
            {
                OnNpcButtonClick?.Invoke();
            });
            // Clearing the event before subscribing leaves exactly one handler each time
            // UpdateView runs.
            OnNpcButtonClick = null;
            OnNpcButtonClick += OnNpcButtonClickHandler;
        }

        private void OnNpcButtonClickHandler()
        {
            if (!string.IsNullOrEmpty(Npc.Action))
            {
                // The server's error code is shown as a message. A success hands control to the
                // game state checker instead of changing this window.
                dataProvider.LoadNpcAction(Npc.Action, (XDocument data) => {
                    if (data.Root.Attribute("error").Value != "0"){
                        messageDisplay.ShowMessage(data.Root.Attribute("error").Value);
                    }else{
                        gameStateChangeCheker.CheckGameStateChange();
                    }
                });
            }
            else
            {
                Convergence.Ask<TavernStarter>().ShowDialogListWindow(Npc, IsAlone);
            }
        }
    }
}
