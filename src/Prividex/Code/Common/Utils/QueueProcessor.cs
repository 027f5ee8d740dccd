/*
 * Runs queued coroutines one at a time on this component. Enqueue adds to a shared queue and
 * starts one Processor coroutine when none is running. Processor starts each dequeued item and
 * waits for it to finish, raising OnQueueProcessStart before the first item and OnQueueProcessEnd
 * after the last. IsQueueInProcess is true in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    public class QueueProcessor : MonoBehaviour
    {
        /// <summary>
        /// A queued coroutine whose first yielded value is an instance of this runs alongside the
        /// items after it instead of blocking them.
        /// </summary>
        public class DontYield
        {
        }

        private IEnumerator             queueProcessorCoroutine;
        private Queue<IEnumerator>      queue;
        private Coroutine               activeCoroutine;
        public bool                     IsQueueInProcess  { get; private set; }
        private bool                    isPaused;
        
        public event Action OnQueueProcessStart;
        public event Action OnQueueProcessEnd;
        
        private void Awake()
        {
            queue = new Queue<IEnumerator>();
        }
            
        private void Pause()
        {
            isPaused = true;
        }

        private void UnPause()
        {
            isPaused = false;
        }

        private IEnumerator Processor()
        {
            if (queue.Any() )
            {
                IsQueueInProcess = true;
                OnQueueProcessStart?.Invoke();
            }            
            while (queue.Any())
            {
                while (isPaused)
                {
                    yield return null;
                }

                var coroutine = queue.Dequeue();
                activeCoroutine = StartCoroutine(coroutine);

                // StartCoroutine runs the coroutine up to its first yield before returning, so
                // Current already holds that first yielded value.
                if( !( coroutine.Current is DontYield ) )
                {
                    yield return activeCoroutine;
                }
            }

            activeCoroutine = null;

            if (IsQueueInProcess)
            {
                IsQueueInProcess = false;
                OnQueueProcessEnd?.Invoke();
                // DontYield coroutines that are still running are left to finish.
                // Clearing queueProcessorCoroutine lets the next Enqueue start a new processor.
                queueProcessorCoroutine = null;
            }
        }

        public void Enqueue(IEnumerator coroutine)
        {
            if ( coroutine == null )
            {
                throw new Exception("Coroutine is null, sorry.");
            }
            
            queue.Enqueue( coroutine );

            // Items added while a processor runs are taken by its loop rather than starting a
            // second one.
            if (queueProcessorCoroutine == null)
            {
                queueProcessorCoroutine = Processor();
                StartCoroutine(queueProcessorCoroutine);
            }
        }

        public void StopQueueProcessor()
        {
            // Also stops the active item; pending items stay queued for the processor that the
            // next Enqueue starts.
            StopAllCoroutines();
            queueProcessorCoroutine = null;
        }

        public void Clear()
        {
            queue.Clear();
        }
    }
}
