/*
 * Loads the clan statistics XML and builds a sortable table from it. Awake resolves services and
 * the default sort, and OnLocalizationDone marks text ready; whichever comes second starts the
 * fetch through CheckAndProceed. The success handler builds header titles, one row per user, a
 * total row and a results strip for the user marked as the current player, then applies the
 * current sort. Header clicks change the shared sort fields and re-run SortEntries, which updates
 * every header indicator and reorders the row objects. isRunning and isLoading let OnDestroy close
 * a pending preloader, and they make late callbacks do nothing.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Clans.ClanStatistics
{
    internal class ClanStatisticsSubContent : MonoBehaviour, ILocalizationDoneResponder
    {
        #region Serialized fields

        [SerializeField]
        AbstractConvergence convergence;
        [SerializeField]
        Transform headerTitlesContainer;
        [SerializeField]
        Transform entriesContainer;
        [SerializeField]
        Transform resultsValuesContainer;
        [SerializeField]
        ClanStatisticHeaderTitle headerTitlePrefab;
        [SerializeField]
        ClanStatisticsEntry entryPrefab;
        [SerializeField]
        ClanStatisticsResultsValue resultsValuePrefab;
        /// <summary>
        /// Initial sort state, copied into the live sort fields in Awake. The column index must be
        /// valid for every row's Values.
        /// </summary>
        [SerializeField]
        int defaultSortColumnIndex;
        [SerializeField]
        bool defaultSortNumeric;
        [SerializeField]
        bool defaultSortAscending;

        #endregion

        #region Fields

        // utility things;
        bool isLocalizationDone;
        /// <summary>
        /// Set in Awake and cleared in OnDestroy. The load callbacks check it, so a response that
        /// arrives after destruction changes nothing.
        /// </summary>
        bool isRunning;
        IGlobalPreloader preloader;
        IXmlLoader dataLoader;
        IMessageDisplay messageDisplay;
        IMainHostNameProvider hostnameProvider;
        /// <summary>
        /// True between LoadBegin and the matching LoadEnd, so OnDestroy can close the preloader if
        /// the request is still pending.
        /// </summary>
        bool isLoading;

        /// <summary>
        /// Shared sort state. SortEntries reads it, and the header click closures and the public
        /// Sort method change it.
        /// </summary>
        int sortColumnIndex;
        bool sortNumeric;
        bool sortAscending;

        /// <summary>
        /// Both arrays stay null until a successful load, and SortEntries iterates over both of
        /// them.
        /// </summary>
        ClanStatisticHeaderTitle[] headerTitles; 
        ClanStatisticsEntry[] entries; 

        #endregion

        #region Unity events

        void Awake()
        {
            preloader = convergence.Ask<IGlobalPreloader>();
            dataLoader = convergence.Ask<IXmlLoader>();
            messageDisplay = convergence.Ask<IMessageDisplay>();
            hostnameProvider = convergence.Ask<IMainHostNameProvider>();

            sortColumnIndex = defaultSortColumnIndex;
            sortNumeric = defaultSortNumeric;
            sortAscending = defaultSortAscending;
           
            isRunning = true;
            CheckAndProceed();
        }

        #endregion

        #region Implementation of ILocalizationDoneResponder

        // disregard other fields here;
        public void OnLocalizationDone()
        {
            isLocalizationDone = true;
            CheckAndProceed();
        }

        #endregion

        #region Utils and controlling methods

        void CheckAndProceed()
        {
            // Awake and OnLocalizationDone may arrive in either order. The fetch starts once both
            // flags are set.
            if (!isRunning || !isLocalizationDone) return;
            MakeEverything();
        }

        void MakeEverything()
        {
            preloader.LoadBegin();
            isLoading = true;
            
            string url = hostnameProvider.GetMainHostUrl() + "xml/clanxml.php?t=clan_stat";

            dataLoader.FetchAsync(url, HandleInfoLoadSuccess, HandleInfoLoadFail, false, true);
        }

        #endregion

        #region Implementing Api calls

        void HandleInfoLoadFail(string error)
        {
            // Ignored after OnDestroy, which has already ended the preloader, so LoadEnd is not
            // called twice.
            if (!isRunning) return;
            
            preloader.LoadEnd();
            isLoading = false;
            messageDisplay.ShowConnectionErrorMessageVerbose(error);
        }

        void HandleInfoLoadSuccess(XDocument xDocument)
        {
            // Same guard as the failure path.
            if (!isRunning) return;
            
            preloader.LoadEnd();
            isLoading = false;
            
            var root = xDocument.Root;
            if (root == null)
            {
                throw new Exception("Clan statistics document root is null, sorry.");
            }

            // An error attribute on the root replaces the whole table: the message is shown and
            // nothing is built.
            var error = root.Attribute("error");
            if (error != null)
            {
                messageDisplay.ShowUnknownErrorMessageVerbose(error.Value);
            }
            else
            {
                // header
                var headerElements = root.Element("header")?.Elements("label").ToList();

                if (headerElements == null)
                {
                    throw new Exception("Clan statistics header labels are null, sorry.");
                }
                
                headerTitles = new ClanStatisticHeaderTitle[headerElements.Count];
                for (int i = 0; i < headerElements.Count; i++)
                {
                    var headerElement = headerElements[i];
                    
                    var title = headerElement.Attribute("value")?.Value;
                    // Column zero is the name column, so it is left-aligned like the first cell of
                    // every row; the other columns are centered.
                    var layoutAlignment = i == 0 ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
                    var textAlignment = i == 0 ? TextAlignment.Left : TextAlignment.Center;
                    
                    // Only the exact string "1" marks a column numeric. A missing attribute means
                    // the column sorts as text.
                    bool isNumeric = headerElement.Attribute("isNumeric")?.Value == "1";
                    // A for loop shares one i across all iterations, so the local Sort closure
                    // captures this copy to keep its own column index.
                    var indexCopy = i;
                    var instantiated = Instantiate(headerTitlePrefab, headerTitlesContainer);
                    instantiated.Setup(title, layoutAlignment, textAlignment, Sort);
                    headerTitles[i] = instantiated;

                    // Clicking the column that is already sorted only flips the direction.
                    // Clicking another column switches to it and picks a starting direction from
                    // its type: numeric columns start descending, text columns ascending. For
                    // example, with column 0 sorted, a click on numeric column 2 gives index 2,
                    // numeric, descending; a second click on it makes it ascending.
                    void Sort()
                    {
                        if (sortColumnIndex == indexCopy)
                        {
                            sortAscending = !sortAscending;
                        }
                        else
                        {
                            sortColumnIndex = indexCopy;
                            sortNumeric = isNumeric;
                            sortAscending = !isNumeric;
                        }
                        
                        SortEntries();
                    }
                }
                
                // entries
                var entriesElements = root.Element("users")?.Elements("user").ToList();
                
                if (entriesElements == null)
                {
                    throw new Exception("Clan statistics entries are null, sorry.");
                }
                
                entries = new ClanStatisticsEntry[entriesElements.Count];
                // Striping starts with row 0 as even. After the loop, liveIndex equals the user
                // count, and the total row below reuses it.
                var liveIndex = 0;
                for (int i = 0; i < entriesElements.Count; i++)
                {
                    var entriesElement = entriesElements[i];
                    var instantiated = Instantiate(entryPrefab, entriesContainer);
                    instantiated.Setup(entriesElement.Elements("label").Select(element => element.Attribute("value")?.Value).ToList(), liveIndex++ % 2 != 0);
                    entries[i] = instantiated;
                }
                
                // Sorted before the total row exists. The total row is not in entries, so it is
                // never reordered; because it is appended after them, it keeps the sibling slot
                // after every entry.
                SortEntries();
                
                // total
                var totalElement = root.Element("total");
                
                if (totalElement == null)
                {
                    throw new Exception("Clan statistics total is null, sorry.");
                }
                
                // Continues the stripe pattern. For example, with 3 users liveIndex is 3, so the
                // total row is odd-tinted after rows tinted even, odd, even.
                Instantiate(entryPrefab, entriesContainer).Setup(totalElement.Elements("label").Select(element => element.Attribute("value")?.Value).ToList(), liveIndex % 2 != 0);
                
                // final statistic
                var myStatistic = entriesElements.Find(element => element.Attribute("my")?.Value == "1");
                
                if (myStatistic == null)
                {
                    throw new Exception("Clan statistics my entry is null, sorry.");
                }

                var labels = myStatistic.Elements("label");
                
                if (labels == null)
                {
                    throw new Exception("Clan statistics my entry labels are null, sorry.");
                }
                
                var counter = 0;
                // The first label is left-aligned to match column zero, and the others are
                // centered.
                foreach (XElement labelElement in labels)
                {
                    var instantiated = Instantiate(resultsValuePrefab, resultsValuesContainer);
                    instantiated.SetValue(labelElement.Attribute("value")?.Value, counter++ == 0 ? TextAlignment.Left : TextAlignment.Center);
                }
            }
        }

        void SortEntries()
        {
            // Every header gets both flags, so the direction is sent even to inactive columns, and
            // their listeners decide what to show.
            for (var i = 0; i < headerTitles.Length; i++)
            {
                var headerTitle = headerTitles[i];
                headerTitle.IndicateSort(sortColumnIndex == i, sortAscending);
            }
            
            // Array.Sort is not stable, so rows with equal keys may change their relative order
            // between sorts.
            Array.Sort(entries, (x, y) =>
                            {
                                if (sortNumeric)
                                {
                                    // Cells that cannot be parsed count as 0, so for example "-"
                                    // sorts together with real zeros. float.TryParse follows the
                                    // current culture's number format.
                                    if (!float.TryParse(x.Values[sortColumnIndex], out var xValue))
                                    {
                                        xValue = 0;
                                    }
                                    
                                    if (!float.TryParse(y.Values[sortColumnIndex], out var yValue))
                                    {
                                        yValue = 0;
                                    }
                                    
                                    // Descending order swaps the operands instead of negating the
                                    // result.
                                    return sortAscending ? xValue.CompareTo(yValue) : yValue.CompareTo(xValue);
                                }
                                else
                                {
                                    // Text columns compare case-insensitively by lowering both
                                    // sides, then ordinally by character code rather than by
                                    // culture rules.
                                    var xString = x.Values[sortColumnIndex].ToLowerInvariant();
                                    var yString = y.Values[sortColumnIndex].ToLowerInvariant();
                                    
                                    return sortAscending ? string.CompareOrdinal(xString, yString) : string.CompareOrdinal(yString, xString);
                                }
                            });
            
            // Moves each row object to its sorted slot among the container's children. Striping is
            // recomputed from the new position, because the odd flag given at creation belonged to
            // the unsorted order.
            for (var i = 0; i < entries.Length; i++)
            {
                entries[i].transform.SetSiblingIndex(i);
                entries[i].SetIsOdd(i % 2 != 0);
            }
        }

        #endregion
        
        #region External api

        /// <summary>
        /// Only stores the sort state. Rows and headers are not updated until the next SortEntries
        /// call, such as the one after loading or after a header click.
        /// </summary>
        public void Sort(int columnIndex, bool numeric, bool ascending)
        {
            sortColumnIndex = columnIndex;
            sortNumeric = numeric;
            sortAscending = ascending;
        }

        #endregion

        #region Unity events

        void OnDestroy()
        {
            // If the object is destroyed mid-request, the preloader opened in MakeEverything is
            // closed here, because the guarded callbacks will no longer close it.
            isRunning = false;
            if (isLoading)
            {
                preloader.LoadEnd();
                isLoading = false;
            }
        }

        #endregion
    }
}
