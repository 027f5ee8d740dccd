/*
 * Fetches the battle config XML from the main host once that host is known, deserializes it into a
 * BattleConfigRoot, then sets IsReady and raises OnReady. Consumers such as the chip atlassing
 * should call GetBattleConfig only after that point; before it the getter returns a default struct
 * whose chip set list is null.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Config
{
    using System;
    using Prividex.Code.Common.Interfaces;
    using Prividex.Code.Common.Utils;
    using Prividex.Code.Abstractions.XmlLoader;
    using UnityEngine;
    using com.rensavik.Unity.Convergence.Abstractions;


    internal class BattleConfigProvider : MonoBehaviour, IMustReadyOnApplicationStart
    {
        [SerializeField] private AbstractConvergence convergence;

        private BattleConfigRoot config;

        internal BattleConfigRoot GetBattleConfig() => this.config;

        public event Action OnReady;
        public bool IsReady { get; private set; }

        private void Awake()
        {
            this.convergence.Register(this);
        }

        private void OnDestroy()
        {
            this.convergence?.Unregister(this);
        }

        public void ReadyUp()
        {
            var hostNameProvider = convergence.Ask<IMainHostNameProvider>();

            if (hostNameProvider.IsReady)
            {
                LoadData();
            }
            else
            {
                hostNameProvider.OnReady += LoadData;
            }

            void LoadData()
            {
                IXmlLoader xmlLoader = convergence.Ask<IXmlLoader>();

                string mainHost = hostNameProvider.GetMainHostUrl();
                // Plain concatenation, so the main host URL must already end with a slash.
                string xmlUrl = mainHost + "xml/battleconfig.php";

                xmlLoader.FetchAsync(
                    xmlUrl,
                    this.HandleChipsXmlLoadSuccess,
                    HandleChipsXmlLoadError,
                    false,
                    true
                );
            }
        }

        private static void HandleChipsXmlLoadError(string error)
        {
            // Any fetch failure becomes an exception, and the provider then never becomes ready.
            throw new Exception("Could not load chips xml data, sorry. The error was: " + error);
        }

        private void HandleChipsXmlLoadSuccess(System.Xml.Linq.XDocument xDocument)
        {
            this.Trace($"# Battleconfig:\n\r{xDocument}.");
            // Only the root element is deserialized, and IsReady is set afterwards so listeners
            // see the filled config.
            this.config = XmlSerialization.Deserialize<BattleConfigRoot>(xDocument.Root);

            IsReady = true;
            this.OnReady?.Invoke();
        }
    }
}
