/*
 * Loads the skill tree XML from the main host each time the watched server reports it is
 * initialized, and publishes the result as Root. When the server reports it is not initialized,
 * Root becomes null. Subscribers such as SkillSlotsModel receive every change. UpdateModel forces
 * a re-emission of the current root after local edits.
 */
using System;
using UnityEngine;
using UniRx;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using VelroLix.SkillTree;
using com.rensavik.Unity.Converged;
using System.Xml.Serialization;

namespace VelroLix
{
    public class SkillsTreeModel : ConvergedMonoBehaviour
    {
        public IObservable<Root> Root { get; private set; } = new ReactiveProperty<Root>();
        
        //just for debugging
        [SerializeField, TextArea] string _testXmlToParse;
        //we always listen to primary http server instance
        [SerializeField] HttpServer _server;
        IDisposable _serverInitializedCt;
        IDisposable _spellXmlCt;

        IMainHostNameProvider mainProvider;
        XmlDataProvider xmlProvider;

        protected override void Awake()
        {
            base.Awake();

            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        void Start()
        {
            // Subscribes once; each true value fetches the tree and each false value clears it.
            if (_serverInitializedCt == null)
                _serverInitializedCt = _server.IsInitialized.Subscribe((val) =>
                {
                    if(val) initialize();
                    else deinitialize();
                });
        }

        void OnDestroy()
        {
            _serverInitializedCt?.Dispose();
            _serverInitializedCt = null;

            _spellXmlCt?.Dispose();
            _spellXmlCt = null;
        }

        internal void UpdateModel()
        {
            // A ReactiveProperty does not notify when the same value is set again, so the root is
            // set to null first and then back; subscribers see null, then the root.
            Root r = (Root as ReactiveProperty<Root>).Value;
            (Root as ReactiveProperty<Root>).Value = null;
            (Root as ReactiveProperty<Root>).Value = r;
        }

        void initialize()
        {
            if (_spellXmlCt == null)
            {
                // The random query number, 0 to 99998, makes each request URL differ so a cached
                // response is not reused.
                var staleWorkaround = $"xml/spellxml.php?{UnityEngine.Random.Range(0,99999)}";

                xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + staleWorkaround, xDocument =>
                {
                    //Take our xml
                    var root = (Root)new XmlSerializer(typeof(Root)).Deserialize(xDocument.CreateReader());

                    // An empty tree is only logged and is still published.
                    if (root.Tree.Count < 1) Debug.LogError($"Tree.Count < 1!: {xDocument.Root}");

                    (Root as ReactiveProperty<Root>).Value = root;
                },
                    error => { Debug.LogError("SkillsTreeModel: XML document  failed to load, sorry. " + error); });
            }
        }

        void deinitialize()
        {
            (Root as ReactiveProperty<Root>).Value = null;
        }
    }
}
