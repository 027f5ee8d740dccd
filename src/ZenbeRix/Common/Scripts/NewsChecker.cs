/*
 * Once the game model is ready, loads the news feed from the link the model gives, then reloads it
 * every updateTimeout seconds. The newest item's pubDate is kept in lastNewPubDate and compared
 * with the date saved in PlayerPrefs under lastNewPubDateKey. Responders hear true while the two
 * differ and false once they match. SetLastReadedNewsPubDate is the only place that saves the
 * date, and it also reports false at once.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Common.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace ZenbeRix.Common.Scripts
{
    /// <summary>
    /// Tracks whether news newer than the last one read exists, and tells every news availability
    /// responder.
    /// </summary>
    public class NewsChecker : ConvergedMonoBehaviour, INewsChecker
    {
        private const string lastNewPubDateKey = "lastNewPubDate";
        private const float updateTimeout = 3600f; //one hour in seconds

        private IGameModelProvider gameModelProvider;
        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;

        /// <summary>
        /// Relative path taken from the game model and appended to the main host URL on each load.
        /// </summary>
        private string newsUrl;
        /// <summary>
        /// Latest known pubDate, set from the feed on each load and from the caller when the news
        /// is read.
        /// </summary>
        private string lastNewPubDate;

        public void SetLastReadedNewsPubDate(string value)
        {
            lastNewPubDate = value;
            PlayerPrefs.SetString(lastNewPubDateKey, lastNewPubDate);
            PlayerPrefs.Save();
            // Every registered responder is told there is nothing new, without waiting for the
            // next feed check.
            Convergence.AskAll<INewsAvailabilityChangeResponder>().ForEach((responder) => responder.RespondToNewsAvailabilityChange(false));
        }

        private void Start()
        {
            gameModelProvider = Convergence.Ask<IGameModelProvider>();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            // All work that needs the news URL waits for OnReady, so nothing is fetched or timed
            // before the game model exists.
            gameModelProvider.OnReady += () =>
            {
                newsUrl = gameModelProvider.GetGameModel().OtherMenusLink;
                LoadNews(newsUrl, OnNewsLoaded);
                StartCoroutine(StartTimer(updateTimeout));
            };
        }

        private void OnNewsLoaded(OtherMenusDataRoot model)
        {
            // An empty or incomplete feed returns early without telling responders anything, so
            // the previous report stands.
            if (model == null || model.News == null || model.News.Channel == null || model.News.Channel.Items == null || model.News.Channel.Items.Count == 0) 
                return;
            // Only the first item's date is read; later items are never looked at.
            lastNewPubDate = model.News.Channel.Items[0].PubDate;
            CheckNewNews();
        }

        private void CheckNewNews()
        {
            // With no saved date, any non-empty feed date counts as new news.
            string lastReadedPubDate = "";
            if (PlayerPrefs.HasKey(lastNewPubDateKey))
                lastReadedPubDate = PlayerPrefs.GetString(lastNewPubDateKey);
            // This is plain string inequality, not date ordering: with "A" saved and "B" in the
            // feed, news is reported even if B is older.
            if (lastReadedPubDate != lastNewPubDate)
            {
                // The new date is stored only once the news is read (SetLastReadedNewsPubDate), so
                // the next check reports it again until then.
                Convergence.AskAll<INewsAvailabilityChangeResponder>().ForEach((responder) => responder.RespondToNewsAvailabilityChange(true));
            }
            else
            {
                Convergence.AskAll<INewsAvailabilityChangeResponder>().ForEach((responder) => responder.RespondToNewsAvailabilityChange(false));
            }
        }

        private IEnumerator StartTimer(float updateTimeout) 
        {
            while (true) 
            {
                yield return new WaitForSeconds(updateTimeout);
                // The first load happens in OnReady, so this loop's first reload comes one full
                // interval later.
                LoadNews(newsUrl, OnNewsLoaded);
            }
        }
        
        private void LoadNews(string url, Action<OtherMenusDataRoot> handler)
        {
            // A failed fetch goes to HandleError and leaves the state unchanged. A document not
            // shaped like OtherMenusDataRoot makes Deserialize throw inside this callback.
            xmlProvider.FetchAsync($"{mainProvider.GetMainHostUrl()}{url}", xDocument => 
            {
                XmlSerializer serializer = new XmlSerializer(typeof(OtherMenusDataRoot));
                var otherMenusModel = (OtherMenusDataRoot)serializer.Deserialize(xDocument.CreateReader());
                handler(otherMenusModel);
            }, HandleError);
        }

        private void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
