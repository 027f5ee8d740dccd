/*
 * Polls a chat endpoint every three seconds once all services report ready and stores each
 * returned message's text by id. Each request URL is built from the main host, the configured
 * location id and the last message id seen. Awake must resolve the host-name and XML providers
 * before HandleAllReady starts polling. GetLastMessageWithTradeInvite then searches the stored
 * texts.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class ChatEmulator : ConvergedMonoBehaviour, IAllReadyHandler
    {
        [SerializeField]
        private IntValue _locationId;

        /// <summary>
        /// Sent as msgID on each poll and replaced by the id of the last message element in every
        /// reply that has messages.
        /// </summary>
        private int _lastMessageId = 0;
        private int _lastPrivateMessageId = 0;
        /// <summary>
        /// Message text keyed by id. Entries are only added. A repeated id keeps the text it was
        /// first stored with.
        /// </summary>
        private Dictionary<int, string> _messages = new Dictionary<int, string>();
        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;

        protected override void Awake()
        {
            base.Awake();

            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        void Start()
        {
        }

        public void HandleAllReady()
        {
            // The first tick comes after three seconds, then one every three seconds. Each tick
            // sends one request.
            Observable.Interval(TimeSpan.FromSeconds(3))
                .Subscribe(sendChatRequest);
        }

        private void sendChatRequest(long tick)
        {
            // The doubled braces produce a literal {} for locList. Example: location 7 and last id
            // 120 give ...locID=7&locList={}&msgID=120...&msgPrvID=120...
            string url = mainProvider.GetMainHostUrl() + $"srv/chat/chat_proc?textMsg=&locID={_locationId.Value}&locList={{}}&msgID={_lastMessageId}&lChannel=63&msgPrvID={_lastPrivateMessageId}&wChannel=1&xml=1";

            xmlProvider.FetchAsync(url, xDocument =>
            {
                // A reply without this element leaves both ids and the stored texts unchanged.
                if (xDocument.Root.Element("mesages") == null)
                    return;

                foreach(XElement message in xDocument.Root.Element("mesages").Elements("message"))
                {
                    // Int32.Parse throws if the id attribute is not a number.
                    int id = Int32.Parse(message.Attribute("id").Value);
                    // Ids are overwritten in element order, so the last element decides the next
                    // msgID, not the largest id.
                    _lastMessageId = id;
                    _lastPrivateMessageId = id;
                    XElement textElement = message.Element("text");
                    if (!_messages.ContainsKey(id))
                        _messages.Add(id, textElement.Value);
                }
            }, error =>
            {
            }, false);
        }

        public string GetLastMessageWithTradeInvite()
        {
            // The filter is a substring match on the stored text. Where is lazy, so it runs again
            // for both Count and Last.
            var invites = _messages.Where(kvp => kvp.Value.Contains("поторговать! Нажмите <"));
            if (invites == null || invites.Count() == 0)
                return null;

            // Returns the text of the last match in dictionary enumeration order.
            return invites.Last().Value;
        }
    }
}
