using UnityEngine;
using System.Collections;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI;

namespace VelroLix.CharacterInfo.Specs
{
    /// <summary>
    /// Specs tab: shows a preloader until both the characteristics and reputation documents have
    /// loaded, then fills the two compounds.
    /// </summary>
    public class SpecsController : ConvergedMonoBehaviour, IUiCloseHandler
    {
        [SerializeField] private GameObject _preloaderGO;
        [SerializeField] private GameObject _mainGO;
        [SerializeField] private BattleSpecsCompound _battleSpecsController;
        [SerializeField] private ReputationSpecsCompound _reputationSpecsController;

        private SpecsModelLoaderController _loader;

        private void OnEnable()
        {
            // A loaded tab keeps its content; a load whose answers were dropped while the tab was
            // hidden runs again, so the preloader is hidden when it completes.
            if (_mainGO.activeSelf) return;
            _preloaderGO.SetActive(true);
            _loader?.LoadModel(onLoad);
        }

        private IEnumerator Start()
        {
            // Waits one frame before starting the load; the preloader is shown again here in case
            // something turned it off during that frame.
            yield return null;
            _preloaderGO.SetActive(true);

            _loader = new SpecsModelLoaderController(Convergence, gameObject);
            // onLoad is only called if both requests succeed and the window is still open and
            // active; on an error the preloader stays up.
            _loader.LoadModel(onLoad);
        }

        private void onLoad(SpecsModel battleSpecsModel, SpecsModel reputationSpecsModel)
        {
            // A load left running while the tab was hidden may end after the one its return started.
            if (_mainGO.activeSelf) return;
            _preloaderGO.SetActive(false);
            _mainGO.SetActive(true);

            _battleSpecsController.SetModel(battleSpecsModel);
            _reputationSpecsController.SetModel(reputationSpecsModel);
        }

        public void HandleUiClose()
        {
            // Null until Start has run, so closing before the first frame does nothing.
            _loader?.OnUiClose();
        }
    }
}
