/*
 * Turns chat context-menu choices about another user into server calls and echoes each reply into
 * the system chat. Awake resolves the host-name and XML providers, and Start subscribes to the
 * shared chat-action value, so both providers exist before any action can arrive. Each of the four
 * handled actions posts the target's nick to its own endpoint under the main host URL. Every reply
 * goes to processAnswer, which adds its error text to the system message collection.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle.Log;
using Prividex.Code.Common.Xml;
using VelroLix.Chat;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using VelroLix.XmlModels.Error;

namespace VelroLix
{
    public class ChatMenuActionProcessors : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Shared reactive value that other chat UI publishes context-menu actions into; this
        /// component only listens.
        /// </summary>
        [SerializeField]
        private ChatContextMenuActionReactiveStatelessValue _chatActions;
        /// <summary>
        /// Collection the server replies are appended to as chat messages.
        /// </summary>
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _systemMessages;
        
        /// <summary>
        /// Both providers are resolved once in Awake and used by every request.
        /// </summary>
        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;

        protected override void Awake()
        {
            base.Awake();

            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        private void Start()
        {
            // The subscription is tied to this component through AddTo, so it is disposed when the
            // GameObject is destroyed and actions stop being handled.
            _chatActions.ReactiveValue.Subscribe(onChatActs).AddTo(this);
        }

        private void onChatActs(ContextMenuAction action)
        {
            // Action types other than these four fall through and do nothing.
            switch (action.Type)
            {
                case ContextMenuActionType.addToIgnore:
                    // The request URL is the main host URL plus the endpoint path. The only
                    // parameter sent is the target user's nick. Load failures are only logged;
                    // nothing is added to the chat.
                    xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/user/add_ignore", 
                        new Dictionary<string, string>{ { "nick", action.Target.Nick } },
                        processAnswer, 
                        error => { Debug.LogError("ChatMenuActionProcessors: XML document  failed to load, sorry. " + error); });
                    break;
                case ContextMenuActionType.addToFriends:
                    xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/user/add_friend", 
                        new Dictionary<string, string>{ { "nick", action.Target.Nick } },
                        processAnswer, 
                        error => { Debug.LogError("ChatMenuActionProcessors: XML document  failed to load, sorry. " + error); });
                    break;
                case ContextMenuActionType.removeFromIgnore:
                    xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/user/del_ignore", 
                        new Dictionary<string, string>{ { "nick", action.Target.Nick } },
                        processAnswer, 
                        error => { Debug.LogError("ChatMenuActionProcessors: XML document  failed to load, sorry. " + error); });
                    break;
                case ContextMenuActionType.removeFromFriends:
                    xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/user/del_friend", 
                        new Dictionary<string, string>{ { "nick", action.Target.Nick } },
                        processAnswer, 
                        error => { Debug.LogError("ChatMenuActionProcessors: XML document  failed to load, sorry. " + error); });
                    break;
            }
        }

        private void processAnswer(XDocument xDocument)
        {
            // The reply is read with the model Root type from the error XML models. Its Error text
            // is added to chat for every reply that deserializes, whether the action succeeded or
            // not.
            Root error = (Root)new XmlSerializer(typeof(Root)).Deserialize(xDocument.CreateReader());
            _systemMessages.Value.Add(new ChatMessage(error.Error));
            Debug.LogError("adding to chat: " + error.Error);
        }
    }
}
