/*
 * Sends a player's personal profile fields to the server as a save request. SetModel stores the
 * UserInfo and shows the optional edit button only when that record is not read-only.
 * savePersonalInfo reads the stored info, so SetModel must run first. It builds form parameters,
 * posts them, and drops any reply that arrives after this object has been deactivated.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Xml;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using UnityEngine;

namespace VelroLix.CharacterInfo
{
    public class PersonalDataControllerBase : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Optional; when it is unassigned, SetModel leaves edit visibility untouched.
        /// </summary>
        [SerializeField]
        [Tooltip("Можно оставить пустым если поле не редактируется")]
        private GameObject _editButton;

        /// <summary>
        /// Written only by SetModel; subclasses read it.
        /// </summary>
        protected UserInfo _userInfo { get; private set; }

        internal virtual void SetModel(UserInfo userInfo) {
            _userInfo = userInfo;

            if (_editButton != null) {
                _editButton.SetActive(!userInfo.ReadOnly);
            }
        }

        internal void savePersonalInfo(Action callback = null) {
            
            IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();
            string mainHostNameProviderValue = mainHostNameProvider.GetMainHostUrl();
            
            XmlDataProvider xmlDataProvider = Convergence.Ask<XmlDataProvider>();

            var requestParameters = new System.Collections.Generic.Dictionary<string, string>();

            // Text fields are sent only when non-empty, so a blank name is left out of the request
            // rather than sent empty; the timestamp and all three birthday parts are always sent.
            if (!string.IsNullOrEmpty(_userInfo.PersonalName)) {
                requestParameters.Add("name", _userInfo.PersonalName);
            }

            requestParameters.Add("fl_request_timestamp", DateTimeExtensions.GetUnixTime().ToString());

            if (!string.IsNullOrEmpty(_userInfo.PersonalMotto)) {
                requestParameters.Add("motto", _userInfo.PersonalMotto);
            }
            requestParameters.Add("yyyy", _userInfo.BirthdayYear.ToString());

            if (!string.IsNullOrEmpty(_userInfo.PersonalAbout)) {
                requestParameters.Add("about", _userInfo.PersonalAbout);
            }
            requestParameters.Add("dd", _userInfo.BirthdayDay.ToString());

            if (!string.IsNullOrEmpty(_userInfo.Skype)) {
                requestParameters.Add("icq", _userInfo.Skype);
            }
            requestParameters.Add("mm", _userInfo.BirthdayMonth.ToString());

            // The path has no leading slash, so the concatenation relies on the host URL ending in
            // one.
            xmlDataProvider.FetchAsync(mainHostNameProviderValue + "xml/persxml.php?mode=form&act=save", requestParameters,
                answerXml =>
                {
                    // The reply can arrive after the panel is hidden; it is ignored then, and so
                    // is the callback.
                    if (!gameObject.activeSelf) {
                        return;
                    }
                    
                    // The callback runs only for a reply without an XML error; an XML-level error
                    // shows nothing to the user.
                    if (answerXml.NoXmlError()) {
                        callback?.Invoke();
                    }
                }, errorMessage => {
                    if (!gameObject.activeSelf) {
                        return;
                    }

                    IMessageDisplay messageDisplay = Convergence.Ask<IMessageDisplay>();
                    messageDisplay.ShowMessage(errorMessage);
                } );
        }
    }
}
