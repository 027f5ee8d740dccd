/*
 * Shows a window listing the articles of one cooldown group, which are loaded as XML by the
 * group's id. Run stores the context and the shared history list, starts the global preloader and
 * requests the XML. Each callback ends the preloader. On success the title is set and one
 * clickable name is created per art element. Clicking a name pushes this context onto the history
 * and opens the item info window. Back pops the last history entry and relaunches it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ItemWorks.Common;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo
{
    /// <summary>
    /// A class that contains logic for displaying the AmmunitionGroupInfo window.
    /// </summary>
    internal class AmmunitionGroupInfoInstance: AbstractUiConfig
    {
        [SerializeField] private ClickableItemName articulePrefab;
        [SerializeField] private Transform articulesParent;
        [SerializeField] private UnityEvent onRun;
        [SerializeField] private UnityEvent onDone;
        [SerializeField] private UnityEvent<string> onSetTitle;

        private AmmunitionGroupInfoContext context;
        /// <summary>
        /// History of earlier contexts, held by reference, so Add and RemoveAt here change the
        /// caller's list as well.
        /// </summary>
        private List<IAbstractUiContext> previousContexts = null!;

        private IGlobalPreloader blocker = null!;
        
        internal void Run(AmmunitionGroupInfoContext context, List<IAbstractUiContext> previousContexts)
        {
            this.context = context;
            this.previousContexts = previousContexts;
            
            blocker = MainConvergence.Ask<IGlobalPreloader>();

            var mainHostUrl = MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            
            onRun.Invoke();
            
            // Each of the two fetch callbacks calls LoadEnd, so this LoadBegin is balanced on both
            // success and failure.
            blocker.LoadBegin();
            
            // The request URL is the main host URL followed by the path and the group id, for
            // example group 7 gives an id=7 query.
            MainConvergence.Ask<IXmlLoader>().FetchAsync(
                $"{mainHostUrl}xml/cldwnxml.php?id={context.CooldownGroupId}",
                HandleLoadedCooldownData,
                HandleCooldownDataLoadError
            );
            
        }

        private void HandleCooldownDataLoadError(string error)
        {
            blocker.LoadEnd();
            
            MainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
        }
        
        private void HandleLoadedCooldownData(XDocument xDocument)
        {
            blocker.LoadEnd();

            // The root and its title element are required; if either is absent, dereferencing the
            // null result throws.
            var title = xDocument.Root!.Element("title")!.Value;

            onSetTitle.Invoke(title);

            // A missing arts element yields an empty list, so no names are created but onDone
            // still fires.
            var articleNodes = xDocument.Root!.Element("arts")?.Elements("art")?.ToList() ?? new List<XElement>();
            
            foreach (var articleNode in articleNodes)
            {
                // Each art needs id and color attributes and a title child; a non-numeric id makes
                // long.Parse throw.
                var itemBrief = new AmmunitionGroupInfoItemBrief
                {
                    ArticuleId = long.Parse(articleNode.Attribute("id")!.Value),
                    ArticuleColor = articleNode.Attribute("color")!.Value,
                    Text = articleNode.Element("title")!.Value
                };

                var clickableName = Object.Instantiate(articulePrefab, articulesParent);
                
                clickableName.Setup(itemBrief);
                // The handler captures this iteration's itemBrief, so each name fetches its own
                // article id.
                clickableName.OnTrigger += () =>
                {
                    // Appended before the fetch, so the history ends with this window's context
                    // when item info launches.
                    previousContexts.Add(context);

                    MainConvergence.Ask<IItemsInfoProvider>().FetchItemModelsForItemArticuleIds(
                        new[] { itemBrief.ArticuleId },
                        itemModels =>
                        {
                            // The window closes only after the item models arrive, not at click
                            // time.
                            MainConvergence.Ask<IUiManager>().CloseUiInstancesByType(Ui);
                            MainConvergence.Ask<IUiContextLauncher>().Launch(
                                new ItemInfoContext
                                {
                                    ItemModel = itemModels.First()
                                },
                                previousContexts
                            );
                        }
                    );

                };
            }
            
            onDone.Invoke();
        }
        
        
        public void Back()
        {
            MainConvergence.Ask<IUiManager>().CloseUiInstancesByType(Ui);

            // Requires a non-empty history; Last throws on an empty list.
            var context = previousContexts.Last();
            previousContexts.RemoveAt(previousContexts.Count-1);
            
            MainConvergence.Ask<IUiContextLauncher>().Launch(
                context,
                previousContexts
            );
        }
    }
}
