/*
 * Drives one clan action panel. Setup picks which object groups are visible for the action's type,
 * shows the target's nickname and wires the commit button. A click posts a form to the main host's
 * action.php through XmlDataProvider. The reply or the fetch error is then shown as text in
 * IMessageDisplay. Setup must run before any click, because the click handler reads the stored
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using TMPro;
using VelroLix.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ClanActions
{
    internal class ClanActionsInstance : ConvergedMonoBehaviour
    {
        [SerializeField]
        private ClanActionsInstanceBindings bindings;

        /// <summary>
        /// Set by Setup and read by the click handler to choose the form fields.
        /// </summary>
        private ContextMenuAction action;

        internal void Setup(ContextMenuAction action)
        {
            this.action = action;

            // Everything is hidden first, so only the group for the current type is visible
            // afterwards.
            bindings.ActiveInInviteMode.ForEach(@object => @object.SetActive(false));
            bindings.ActiveInInviteConfirmMode.ForEach(@object => @object.SetActive(false));
            bindings.ActiveInDismissMode.ForEach(@object => @object.SetActive(false));

            bindings.NicknameTextField.text = action.Target.Nick;

            // The Where predicate ignores the element, so each group is shown whole when the type
            // matches and stays hidden otherwise.
            foreach (GameObject @object in bindings.ActiveInInviteMode.Where(@object => action.Type == ContextMenuActionType.ClanPlayerInvite))
            {
                @object.SetActive(true);
            }

            foreach (GameObject @object in bindings.ActiveInInviteConfirmMode.Where(@object => action.Type == ContextMenuActionType.ClanPlayerInviteConfirm))
            {
                @object.SetActive(true);
            }

            foreach (GameObject @object in bindings.ActiveInDismissMode.Where(@object => action.Type == ContextMenuActionType.ClanPlayerDismiss))
            {
                @object.SetActive(true);
            }

            // Each Setup call adds one more listener to the button.
            bindings.CommitButton.onClick.AddListener(HandleCommitButtonClick);
        }

        private void HandleCommitButtonClick()
        {
            string mainHost = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            string endpoint;
            var form = new Dictionary<string, string>();

            // Invite and dismiss send the same fields and differ only in acode: clninv versus
            // clndism. Any other type, including ClanPlayerInviteConfirm, throws
            // NotSupportedException before a request is made.
            switch (action.Type)
            {
                case ContextMenuActionType.ClanPlayerInvite:
                    endpoint = mainHost + "action.php";

                    form.Add("id", action.Target.Id.ToString());
                    form.Add("param[nick]", action.Target.Nick);
                    form.Add("acode", "clninv");
                    form.Add("obj_id", action.ObjId.ToString());
                    form.Add("obj_type", action.ObjType.ToString());
                    form.Add("newClient", "1");

                    break;

                case ContextMenuActionType.ClanPlayerDismiss:
                    endpoint = mainHost + "action.php";

                    form.Add("id", action.Target.Id.ToString());
                    form.Add("param[nick]", action.Target.Nick);
                    form.Add("acode", "clndism");
                    form.Add("obj_id", action.ObjId.ToString());
                    form.Add("obj_type", action.ObjType.ToString());
                    form.Add("newClient", "1");

                    break;

                default:
                    throw new NotSupportedException();
            }

            Convergence.Ask<XmlDataProvider>().FetchAsync(endpoint, form, HandleSuccess, HandleError);
        }

        private void HandleError(string error)
        {
            Convergence.Ask<IMessageDisplay>().ShowMessage(error);
        }

        private void HandleSuccess(XDocument xDocument)
        {
            // The null-conditional lookups turn a missing root or a missing error attribute into
            // null, which counts as success.
            string error = xDocument.Root?.Attribute("error")?.Value;
            IMessageDisplay messageDisplay = Convergence.Ask<IMessageDisplay>();

            // An error counts only when it is non-blank and not "0". For example, error="0" or no
            // attribute at all falls through to the text element.
            if (!string.IsNullOrWhiteSpace(error) && error != "0")
            {
                messageDisplay.ShowMessage(error);
            }
            else
            {
                string message = xDocument.Root?.Element("text")?.Value;

                messageDisplay.ShowMessage(message);
            }
        }
    }
}
