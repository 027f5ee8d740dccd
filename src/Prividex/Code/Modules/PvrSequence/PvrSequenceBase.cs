/*
 * Base component that runs a subclass's Play coroutine and tracks whether it is running. Prepare
 * stores the descriptor and loader, and it must come before StartPlayback because Atlases reads
 * the loader's Result. StartPlayback activates the object and starts RunPlayback, and it ignores
 * calls while already running. Stop deactivates the object and halts the coroutines.
 */
using System;
using System.Collections;
using Prividex.Code.Modules.PvrSequence.Json;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence
{
    abstract partial class PvrSequenceBase : MonoBehaviour
    {
        public virtual event Action OnLoopPointReached;
        public virtual event Action OnFrameProcessed;

        protected abstract IEnumerator Play();

        public bool IsRunning { get; private set; }

        public virtual string FilterNameContains { get; set; }

        public bool Loop;

        public bool StartNextSequenceFromRandomFrame { get; set; }

        public PvrDescriptor PvrDescriptor;

        // Pairs of AtlasDescriptor + Texture2D
        public Tuple<AtlasDescriptor, Texture2D>[] Atlases => _loadingType.Result;

        Loader _loadingType;

        public void Prepare(PvrDescriptor pvrDescriptor, Loader loadingType)
        {
            (PvrDescriptor, _loadingType) = (pvrDescriptor, loadingType);
        }

        public void Play(PvrDescriptor pvrDescriptor, Loader loadingType)
        {
            Prepare(pvrDescriptor, loadingType);

            StartPlayback();
        }

        public void StartPlayback()
        {
            if (!IsRunning)
            {
                // Activation comes first because Unity cannot start a coroutine on an inactive
                // object.
                gameObject.SetActive(true);

                IsRunning = true;

                StartCoroutine(RunPlayback());
            }
        }

        private IEnumerator RunPlayback()
        {
            // Runs the subclass enumerator to completion, so IsRunning clears by itself only when
            // a non-looping sequence ends.
            yield return Play();

            IsRunning = false;
        }

        public virtual void Stop()
        {
            if (IsRunning)
            {
                gameObject.SetActive(false);

                StopAllCoroutines();

                IsRunning = false;
            }
        }
    }
}
