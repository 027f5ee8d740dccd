using System;
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions;

namespace Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes
{
    /// <summary>
    /// Loads the abilities' prototypes (title, description, icon, whether the log leaves them out)
    /// from the main host once it is known, as the locobots' prototypes are loaded.
    /// </summary>
    internal class BattleAbilitiesPrototypeDataProvider : ConvergedMonoBehaviour, IBattleAbilitiesPrototypeDataProvider, IMustReadyOnApplicationStart
    {
        public event Action OnReady;
        public bool IsReady { get; private set; }
        public List<AbilityPrototypeData> AbilitiesPrototypesDatas { get; private set; }

        /// <summary>
        /// Null for an id the prototypes do not hold.
        /// </summary>
        public AbilityPrototypeData GetAbilityPrototypeData(int abilityEffectId) => AbilitiesPrototypesDatas.Find(data => data.Id == abilityEffectId);

        public void ReadyUp()
        {
            var hostNameProvider = Convergence.Ask<IMainHostNameProvider>();
            if (hostNameProvider.IsReady)
                Load();
            else
                hostNameProvider.OnReady += Load;

            void Load()
            {
                hostNameProvider.OnReady -= Load;
                Convergence.Ask<IXmlLoader>().FetchAsync(hostNameProvider.GetMainHostUrl() + "xml/abixml.php?unity", HandleSuccess,
                    error => Convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessageVerbose(error), false);
            }
        }

        private void HandleSuccess(XDocument xDocument)
        {
            AbilitiesPrototypesDatas = XmlSerialization.Deserialize<AbilitiesPrototypesDatasRoot>(xDocument.Root).AbilitiesPrototypesDatas ?? new List<AbilityPrototypeData>();
            IsReady = true;
            OnReady?.Invoke();
        }
    }
}
