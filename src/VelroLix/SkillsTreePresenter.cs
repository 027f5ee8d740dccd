/*
 * Shows the free skill points and colours the two tree headers for each non-null Root the model
 * publishes, and runs the reset flow. The reset button opens a confirmation window priced with
 * Resetcost. Confirming posts reset=1 to the root's save link. A successful reply refunds all
 * spent points on the local root, asks the model to update, closes the window and refreshes the
 * current player model. The subscription held in _ct lasts until OnDestroy.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using TMPro;
using VelroLix.HttpAnswer;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class SkillsTreePresenter : ConvergedMonoBehaviour
    {
        [SerializeField] private SkillsTreeModel _model=null;
        [SerializeField] private TextMeshProUGUI _freePointsText=null;
        [SerializeField] private Button _resetButton=null;
        [SerializeField] private Image _leftTreeHeaderBg = null;
        [SerializeField] private Image _rightTreeHeaderBg = null;
        [SerializeField] private Image _leftTreeHeaderImage = null;
        [SerializeField] private Image _rightTreeHeaderImage = null;
        [SerializeField] private Sprite _blueHeaderBg = null;
        [SerializeField] private Sprite _redHeaderBg = null;
        [SerializeField] private Sprite _leftBlueHeaderImage = null;
        [SerializeField] private Sprite _leftRedHeaderImage = null;
        [SerializeField] private Sprite _rightBlueHeaderImage = null;
        [SerializeField] private Sprite _rightRedHeaderImage = null;

        /// <summary>
        /// This is the last root received. It stays null until the model first publishes, and while
        /// it is null the reset button does nothing.
        /// </summary>
        private SkillTree.Root _root = null;
        private IDisposable _ct = null;
        private XmlDataProvider xmlProvider;
        
        protected override void Awake()
        {
            base.Awake();
            // The provider is resolved in Awake so it is ready before any reset request can run.
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        private void Start()
        {
            _ct = _model.Root
                .Where(r => r != null)
                .Subscribe(onRoot);
            
            // Clearing the listeners first leaves onReset as the only handler on the button.
            _resetButton.onClick.RemoveAllListeners();
            _resetButton.onClick.AddListener(onReset);
        }

        private void onReset()
        {
            if (_root == null) return;
            
            IUiManager uiManager = Convergence.Ask<IUiManager>();
            GameObject window = uiManager.OpenArbitraryUi(Uis.ResetSkillPointsWindow);
            ResetSkillPointsWindow content = window.GetComponent<ResetSkillPointsWindow>();
            // This flag is shared by the confirm lambda and both fetch callbacks for this window.
            // It ignores repeated confirms while a request is in flight, and whichever reply
            // arrives clears it again.
            bool alreadySending = false;
            
            content.Initialize(
                _root.Resetcost.ToInt32(),
                () =>
                {
                    if(alreadySending) return;

                    alreadySending = true;
                    xmlProvider.FetchAsync(
                        _root.SaveLnk,
                        new Dictionary<string, string>{{"reset", "1"}},
                        (xDocument) =>
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Root));
                            Root answer = (Root) xmlSerializer.Deserialize(xDocument.CreateReader());
                            // An Error that is null, empty or "0" counts as success. Any other
                            // value is shown to the player as-is, and the window closes without
                            // touching the model.
                            if(!string.IsNullOrEmpty(answer.Error) && answer.Error != "0")
                            {
                                IMessageDisplay md = Convergence.Ask<IMessageDisplay>();
                                md.ShowMessage(answer.Error);
                                uiManager.CloseUiInstance(window);
                            }
                            else
                            {
                                // Points are refunded on the local root before the model is asked
                                // to update. Then the window closes and the current player model
                                // is refreshed.
                                resetModel();
                                _model.UpdateModel();
                                uiManager.CloseUiInstance(window);
                                Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                            }
                            alreadySending = false;
                        }, (error) =>
                            {
                                // On a load failure the flag is cleared and the window stays open,
                                // so the player can confirm again.
                                Debug.LogError($"SkillsTreePresenter: XML document  failed to load, sorry. {error}");
                                alreadySending = false;
                            }
                    );                 
                }, 
            () => { uiManager.CloseUiInstance(window); }
            );
        }

        /// <summary>
        /// For every Cont in every tree, adds the Cost of its first Cur_level levels back to the
        /// free points and sets Cur_level to "0", then clears the selected spells. For example, 5
        /// free points and one skill at level 2 with level costs 1 and 3 gives 9 free points. Each
        /// Level list must hold at least Cur_level entries.
        /// </summary>
        private void resetModel()
        {
            List<SkillTree.Tree> trees = _root.Tree;
            int points = _root.Points.ToInt32();
            for (int index = 0; index < trees.Count; index++)
            {
                List<SkillTree.Cont> conts = trees[index].Conts.Cont;
                for (int i = 0; i < conts.Count; i++)
                {
                    SkillTree.Cont cont = conts[i];
                    int level = cont.Cur_level.ToInt32();
                    for (int j = 0; j < level; j++)
                    {
                        SkillTree.Level l = cont.Level[j];
                        points += l.Cost.ToInt32();
                    }

                    cont.Cur_level = "0";
                }
            }

            _root.Points = points.ToString();
            _root.User.Selected_spells = string.Empty;
        }

        private void onRoot(SkillTree.Root root)
        {
            _root = root;
            // Points is parsed to an int and printed back for display.
            _freePointsText.text = root.Points.ToInt32().ToString();
            // IsBlue picks both header backgrounds and the side-specific header images, and all
            // four are then made visible.
            _leftTreeHeaderBg.sprite = root.IsBlue ? _blueHeaderBg : _redHeaderBg;
            _rightTreeHeaderBg.sprite = root.IsBlue ? _blueHeaderBg : _redHeaderBg;
            _leftTreeHeaderImage.sprite = root.IsBlue ? _leftBlueHeaderImage : _leftRedHeaderImage;
            _rightTreeHeaderImage.sprite = root.IsBlue ? _rightBlueHeaderImage : _rightRedHeaderImage;
            _leftTreeHeaderBg.gameObject.SetActive(true);
            _rightTreeHeaderBg.gameObject.SetActive(true);
            _leftTreeHeaderImage.gameObject.SetActive(true);
            _rightTreeHeaderImage.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            // Disposing the subscription stops onRoot from being called after this presenter is
            // destroyed.
            _ct?.Dispose();
            _ct = null;
        }
    }
}
