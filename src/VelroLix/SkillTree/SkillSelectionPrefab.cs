/*
 * A clickable skill-tree element that runs the callback passed to `Initialize` when clicked.
 * Disabling or destroying it routes through `OnPointerExit`, as the other skill-tree views do.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.SkillTree;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;

namespace VelroLix.SkillTree
{
    public class SkillSelectionPrefab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,IPointerClickHandler
    {
        [SerializeField] private PngTexturesManager _pngManager;
        [SerializeField] private Image _graphic;

        [SerializeField] private SkillHintInfosReactiveStatefulValue _skillInfos;

        private Cont _cont;
        private System.Action _callback;

        private string _iconsPath;
        private SkillHintModel _hint;
        private IDisposable _ct;

        public void Initialize(Cont cont, string iconsPath, SkillHintModel hint, System.Action callback)
        {
            _callback = callback;
        }

        private void OnDisable() => OnPointerExit(null);

        private void OnDestroy()
        {
            OnPointerExit(null);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // `Initialize` must have run before a click; otherwise `_callback` is null and this
            // throws `NullReferenceException`.
            _callback();
        }
    }
}
