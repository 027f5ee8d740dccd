/*
 * Shows an atlas sequence frame by frame on a SpriteRenderer. Play builds a Sprite for every
 * sprite entry of every loaded atlas, optionally replacing its mesh, and sorts them by name off
 * the main thread. It then assigns one per Wait, raising OnFrameProcessed for each frame and
 * OnLoopPointReached after each pass, and repeats while Loop is set. FilterNameContains narrows
 * the frames to names containing a substring and takes effect at the next frame. Every created
 * sprite is tracked and destroyed on the next Play or on Stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.PvrSequence.Json;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence
{
    internal class PvrSpriteSequence : PvrSequenceBase
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Null means no filter. Changing it only sets needToRefilter, and Play applies it before
        /// its next frame.
        /// </summary>
        private string filterNameContains;
        private bool needToRefilter;
        /// <summary>
        /// Every Sprite made by Play, so ClearSprites can destroy them; created in Awake, and Play
        /// and Stop rely on it being there.
        /// </summary>
        private List<Sprite> spritesToClear;

        public override event Action OnLoopPointReached;
        public override event Action OnFrameProcessed; 

        public override string FilterNameContains
        {
            get => filterNameContains;
            set
            {
                if (filterNameContains == value)
                {
                    return;
                }
                filterNameContains = value;
                needToRefilter = true;
            }
        }
        protected override void Awake()
        {
            base.Awake();
            spritesToClear = new List<Sprite>();
        }

        protected override IEnumerator Play()
        {
            // Destroys sprites left from an earlier run before building new ones.
            ClearSprites();
            
            // Load sprites from Atlases
            var spritesTuples = new List<Tuple<SpriteDescriptor, Sprite>>();
            var atlases = Atlases;
            foreach (var (atlasDescriptor, texture2D) in atlases)
            {
                var sprites = atlasDescriptor.Sprites;
                foreach (var spriteDescriptor in sprites)
                {
                    // Cuts the frame from the atlas at X, Y with size W by H, in texture pixels.
                    var rect = new Rect(spriteDescriptor.X, spriteDescriptor.Y, spriteDescriptor.W, spriteDescriptor.H);
                    Sprite sprite;
                    // Pivot is 0.5 - OCX/W across and 0.5 + OCY/H up: W = 100, OCX = 10, H = 80,
                    // OCY = 8 gives (0.4, 0.6). With pixelsPerUnit 1, one texture pixel is one
                    // world unit, the same units as the base class's bounds.
                    try
                    {
                        // Notes about Sprite.Create:
                        // - pivot: Normalized, where [0, 0] is bottom-left, [1, 1] is top-right, and [0.5, 0.5] is middle.
                        sprite = Sprite.Create(texture2D,
                                               rect,
                                               new Vector2(0.5f - spriteDescriptor.OCX / spriteDescriptor.W, 0.5f + spriteDescriptor.OCY / spriteDescriptor.H),
                                               pixelsPerUnit: 1f);
                    }
                    catch (Exception exception)
                    {
                        // Logs the URL and sprite name, then rethrows, which ends the coroutine.
                        this.Trace($"${exception.Message}\n\rURL: {descriptorUrlWithoutCacheBreaker}\n\rSprite: {spriteDescriptor.Name}");
                        throw;
                    }

                    var triangleIndices = spriteDescriptor.TriangleIndices;
                    // Without triangle indices, Unity's default sprite mesh is kept.
                    if (triangleIndices != null && triangleIndices.Length > 0)
                    {
                        var vertices2D = new Vector2[spriteDescriptor.VerticesUV.Length];
                        for (var i = 0; i < spriteDescriptor.VerticesUV.Length; i++)
                        {
                            // VerticesUV are in atlas pixels; subtracting X and Y moves them into
                            // the sprite's own rect space, which OverrideGeometry expects.
                            // Example: (130, 45) with X = 100 and Y = 40 becomes (30, 5).
                            vertices2D[i] = new Vector2(spriteDescriptor.VerticesUV[i].x - spriteDescriptor.X, spriteDescriptor.VerticesUV[i].y - spriteDescriptor.Y);
                        }

                        sprite.OverrideGeometry(vertices2D, spriteDescriptor.TriangleIndices);
                        vertices2D = null;
                    }

                    spritesTuples.Add(new Tuple<SpriteDescriptor, Sprite>(spriteDescriptor, sprite));
                    spritesToClear.Add(sprite);
                }
            }
            
            // Sort sprites by name
            var sortTask = new Task(() => spritesTuples = spritesTuples.OrderBy(tuple => tuple.Item1.Name).ToList());
            // Sorted on a thread-pool task while the coroutine yields each frame. Names compare as
            // strings, so frame10 sorts before frame2 unless the numbers are zero-padded.
            sortTask.Start();
            // If the task faults or is canceled, spritesTuples keeps its unsorted order.
            while (!sortTask.IsCompleted && !sortTask.IsFaulted && !sortTask.IsCanceled)
            {
                yield return null;
            }

            List<Tuple<SpriteDescriptor, Sprite>> filteredTuples = null;

            void Refilter()
            {
                // Name.Contains is case-sensitive; a null filter keeps the full sorted list, and
                // an empty string matches every name.
                filteredTuples = filterNameContains != null
                        ? spritesTuples.FindAll(tuple => tuple.Item1.Name.Contains(filterNameContains)).ToList()
                        : spritesTuples;
                needToRefilter = false;
            }

            Refilter();
            // Runs at least one pass even when Loop is false.
            do // Loop PVR Sequence if Loop is true
            {
                if (needToRefilter)
                {
                    Refilter();
                }

                // Play PVR Sequence
                if (filteredTuples.Count > 0)
                {
                    int j;
                    // A random start applies to one pass only; the flag is cleared so later passes
                    // start at 0. Range with ints excludes its upper bound, so j is always a valid
                    // index.
                    if (StartNextSequenceFromRandomFrame)
                    {
                        j = UnityEngine.Random.Range(0, filteredTuples.Count);
                        StartNextSequenceFromRandomFrame = false;
                    }
                    else
                    {
                        j = 0;
                    }
                    for (; j < filteredTuples.Count; j++)
                    {
                        if (needToRefilter) // The list of sprites can be refiltered while the sequence is playing
                        {
                            Refilter();
                            // An empty result ends the pass, which still raises
                            // OnLoopPointReached; otherwise the pass restarts at the new list's
                            // first frame.
                            if (filteredTuples.Count == 0)
                            {
                                break;
                            }

                            j = 0;
                        }
                        var (_, sprite) = filteredTuples[j];
                        spriteRenderer.sprite = sprite;
                        OnFrameProcessed?.Invoke();
                        yield return Wait;
                    }
                    OnLoopPointReached?.Invoke();
                }
                else
                {
                    // With no matching frames, the pass still waits one frame interval, so a
                    // looping empty sequence does not spin without yielding.
                    yield return Wait;
                    OnLoopPointReached?.Invoke();
                }
            }
            while (Loop);
        }

        public override void Stop()
        {
            // Sprites are destroyed only while running, and before base.Stop returns their atlas
            // textures to the factory.
            if (IsRunning)
            {
                spriteRenderer.sprite = null;
                ClearSprites();
            }
            base.Stop();
        }

        private void ClearSprites()
        {
            spritesToClear.ForEach(Destroy);
            spritesToClear.Clear();
        }
    }
}
