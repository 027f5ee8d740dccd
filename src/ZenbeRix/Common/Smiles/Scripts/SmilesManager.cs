using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.PvrSequence.Abstractions;

namespace ZenbeRix.Common.Smiles.Scripts
{
    /// <summary>
    /// Holds the loaded emoticon list and hands out loading to the data provider.
    /// </summary>
    public class SmilesManager : ConvergedMonoBehaviour, IAllReadyHandler
    {
        public static SmilesManager Instance;

        [SerializeField]
        private GameObject smileOrigin;

        public GameObject SmileOrigin
        {
            get => smileOrigin;
        }

        public List<Smile> SmilesList { get; private set; }

        public Action OnSmilesListLoaded;

        private SmilesDataProvider dataProvider;

        protected override void Awake()
        {
            base.Awake();
            // The static instance is only set in Awake, so earlier access sees null or an older
            // instance.
            Instance = this;
            // Clears any subscribers left over, so listeners must subscribe after this Awake has
            // run.
            OnSmilesListLoaded = null;
        }

        private void Start()
        {
            dataProvider = GetComponent<SmilesDataProvider>();
        }

        public void HandleAllReady()
        {
            dataProvider.LoadSmilesData((data) =>
            {
                // SmilesList stays null until the download completes; readers should wait for
                // OnSmilesListLoaded.
                SmilesList = data.Smiles;
                OnSmilesListLoaded?.Invoke();
            });
        }

        public void LoadSmile(Smile smile, AbstractPvrSequence pvr, RawImage img)
        {
            // Hidden here and shown again by the provider once playback begins.
            img.enabled = false;
            dataProvider.LoadSmile(img, pvr, smile);
        }


    }
}
