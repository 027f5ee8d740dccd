/*
 * Opens the Murder form and, on commit, sends the action link with the typed nickname appended.
 * Nothing is loaded beforehand, so the form is usable as soon as it opens. The only check is that
 * the nickname is not blank. Start resolves the host, message, localization and UI services before
 * Show can run.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    using UnityEngine.Events;
    using Common.Interfaces;
    using Common.Abstractions.UI.ItemCustomActionForms;
    using Common.Abstractions.UI.ItemWorks.Item;
    using Common.Interfaces.UI.MessageDisplay;
    using Management.Abstractions;

    internal class MurderCompound : AbstractFormCompound, IMurder
    {
        private void Start()
        {
            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        /// <summary>
        /// The form is ready at once; the commit listener does all the work when the button is
        /// pressed.
        /// </summary>
        public void Show(IItemActionData actionData, IItemModel itemModel)
        {
            Instance = UiManager.OpenArbitraryUi(Management.Abstractions.Uis.Murder);
            MurderBindings bindings = Instance.GetComponent<MurderBindings>();

            bindings.CommitButton.onClick.AddListener(
                () =>
                {
                    string
                        recepientNickname = bindings.InputField.text;

                    // A blank or whitespace-only entry such as "   " sends nothing; a localized
                    // prompt appears and the form stays open so the user can retry.
                    if (string.IsNullOrWhiteSpace(recepientNickname))
                    {
                        Convergence.Ask<IMessageDisplay>().ShowMessage(Convergence.Ask<IRawLocalizationDataProvider>()
                            .GetLocalizedString("formManager.enter_nick"));

                        return;
                    }

                    // The nickname is escaped into the query; the link must already contain a "?"
                    // for "&" to apply.
                    Commit(Paths.GetMainHostUrl() + actionData.Link + "&param[nick]=" + System.Uri.EscapeDataString(recepientNickname), null);
                });
        }
    }
}
