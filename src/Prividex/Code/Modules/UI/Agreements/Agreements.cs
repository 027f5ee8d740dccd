/*
 * Shows a series of agreement documents fetched from URLs and reports whether the user accepted
 * all of them or declined. ShowAgreements downloads each document, bracketing every request with
 * preloader LoadBegin/LoadEnd calls. Only after every request succeeds does Proceed reveal the
 * panel with the first text. Each Agree press advances to the next document, and the press after
 * the last one calls the agree callback. Decline calls the decline callback at any point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.HttpLoader;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Agreements.Abstractions;
using com.rensavik.Unity.Convergence.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Agreements
{
    internal class Agreements : AbstractAgreementsUI
    {
        [SerializeField]
        AbstractConvergence convergence;
        [SerializeField]
        private GameObject visualRoot;
        [SerializeField]
        private TextMeshProUGUI textField;
        [SerializeField]
        private Button agreeButton;
        [SerializeField]
        private Button declineButton;
        [SerializeField]
        private MyScrollRect scrollRect;

        private IGlobalPreloader preloader;
        private Dictionary<string, string> documentUrlToText;

        /// <summary>
        /// Index of the next text to show; ShowNext increments it after each display, so it equals
        /// the number already shown. With three texts, the third Agree press finds 3 ==
        /// texts.Length and calls handleAgree.
        /// </summary>
        private int currentAgreementIndex;
        private Action handleAgree;
        private Action handleDecline;
        private string[] texts;

        void Start()
        {
            agreeButton.onClick.AddListener(HandleAgreeButtonTrigger);
            declineButton.onClick.AddListener(HandleDeclineButtonTrigger);
        }

        public override void ShowAgreements(List<string> urls, Action handleAgree, Action handleDecline)
        {
            // The panel stays hidden until every document has arrived.
            visualRoot.SetActive(false);

            documentUrlToText = new Dictionary<string, string>();
            this.handleAgree = handleAgree;
            this.handleDecline = handleDecline;

            IHttpLoader httpLoader = convergence.Ask<IHttpLoader>();

            foreach (string url in urls)
            {
                // Each URL reserves one slot for its text; a repeated URL makes Dictionary.Add
                // throw.
                documentUrlToText.Add(url, null);
            }

            preloader = convergence.Ask<IGlobalPreloader>();

            // Countdown shared by the success callbacks. An empty list leaves it at zero with no
            // request sent, so Proceed never runs.
            int documentsToLoad = documentUrlToText.Count;

            foreach (var node in documentUrlToText)
            {
                var url = node.Key;

                preloader.LoadBegin();

                httpLoader.Get(url,
                    text =>
                    {
                        preloader.LoadEnd();

                        documentUrlToText[url] = text;

                        if (--documentsToLoad == 0)
                        {
                            Proceed();
                        }
                    },
                    error =>
                    {
                        // A failure does not decrement the countdown, so Proceed is never reached
                        // and the panel stays hidden.
                        preloader.LoadEnd();

                        convergence.Ask<Prividex.Code.Common.Interfaces.UI.MessageDisplay.IMessageDisplay>().ShowConnectionErrorMessage();
                    },
                    false,
                    true);
            }
        }

        private void Proceed()
        {
            texts = documentUrlToText.Values.ToArray();
            visualRoot.SetActive(true);
            ShowNext();
        }

        private void ShowNext()
        {
            textField.text = HtmlToTextMeshProTagsConverter.Convert(texts[currentAgreementIndex]);
            currentAgreementIndex++; 

            // Scroll screen to top
            scrollRect.normalizedPosition = new Vector2(0, 1);
        }

        private void HandleAgreeButtonTrigger()
        {
            if (currentAgreementIndex == texts.Length)
            {
                handleAgree();
            }
            else
            {
                ShowNext();
            }
        }

        private void HandleDeclineButtonTrigger()
        {
            handleDecline();
        }
    }
}
