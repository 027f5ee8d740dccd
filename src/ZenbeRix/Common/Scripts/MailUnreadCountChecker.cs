/*
 * Polls the server for the unread mail count, once when HandleAllReady is called and then every 60
 * seconds. Each good reply sets UnreadMails, whose setter passes the count to the responder. A
 * count above the stored one also plays the new-mail sound. Start looks up the host, XML and
 * responder services, so it must run before HandleAllReady.
 */
using System.Collections;
using System.Xml.Linq;
using ZenbeRix.Common.SoundSystem.SoundController;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace ZenbeRix.Common.Scripts
{
    public class MailUnreadCountChecker : ConvergedMonoBehaviour, IAllReadyHandler
    {
        public short UnreadMails
        {
            get => unreadMails;
            set
            {
                unreadMails = value;
                // The responder is told on every set, even when the value is unchanged.
                unreadMailCountChangeResponder.RespondToMailCountChange(unreadMails);
            }
        }

        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;
        private IUnreadMailCountChangeResponder unreadMailCountChangeResponder;

        /// <summary>
        /// Starts at zero, so the first good check plays the sound whenever any mail is unread.
        /// </summary>
        private short unreadMails = 0;

        private void Start()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            unreadMailCountChangeResponder = Convergence.Ask<IUnreadMailCountChangeResponder>();
        }

        public void HandleAllReady()
        {
            CheckCount();
            StartCoroutine(DelayedCall(CheckCount));
        }

        private IEnumerator DelayedCall(System.Action callback)
        {
            while (true)
            {
                yield return new WaitForSeconds(60f);
                callback?.Invoke();
            }
        }

        private void CheckCount()
        {
            xmlProvider.FetchAsync($"{mainProvider.GetMainHostUrl()}srv/mail/unread", OnMailUnreadCountLoaded, HandleError);
        }

        private void OnMailUnreadCountLoaded(XDocument xDocument)
        {
            // A reply whose error attribute is not "0" is only logged and leaves the count as it
            // was.
            if (xDocument.Root.Attribute("error").Value != "0")
                Debug.LogError(xDocument.Root.Attribute("error").Value);
            else
            {
                // A missing or non-numeric value attribute, or a number above 32767, makes this
                // throw.
                short value = short.Parse(xDocument.Root.Attribute("value").Value);
                // Example: with 2 stored, a reply of 5 plays the sound and sets 5, and a reply of
                // 1 sets 1 silently.
                if(value > UnreadMails)
                {
                    Convergence.Ask<ISoundController>().PlaySound(SoundFile.NewMails);
                }
                UnreadMails = value;
            }
        }

        private void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
