/*
 * Plays the loaded atlases as a frame animation on a UI RawImage. Play flattens every sprite of
 * every atlas into one name-sorted list and keeps the names that contain the filter. Each frame
 * then points the image at the atlas texture, sizes and offsets the container, and sets the UV
 * rectangle before waiting. Changing FilterNameContains mid-playback sets a flag that the loop
 * checks before each frame, so the list is rebuilt and playback restarts from its first match.
 * Each pass ends with OnLoopPointReached and repeats while Loop is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Modules.PvrSequence.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.PvrSequence
{
    class PvrImageSequence : PvrSequenceBase
    {
        [SerializeField] RawImage image;
        [SerializeField] RectTransform containerTransform;

        public override event Action OnLoopPointReached;
        public override event Action OnFrameProcessed;

        bool isOriginalPositionSet;

        string filterNameContains;
        public override string FilterNameContains
        {
            get => filterNameContains;
            set
            {
                // Only a real change flags a refilter, so assigning the same value again does not
                // restart the frame order.
                if (filterNameContains != value)
                {
                    filterNameContains = value;
                    needToRefilter = true;
                }
            }
        }

        bool needToRefilter;

        protected override System.Collections.IEnumerator Play()
        {
            isOriginalPositionSet = true;

            var tuples = new List<Tuple<AtlasDescriptor, SpriteDescriptor, Texture2D>>();

            foreach (var (atlas, texture) in Atlases)
            {
                var sprites = atlas.Sprites;
                foreach (var sprite in sprites)
                    tuples.Add(new Tuple<AtlasDescriptor, SpriteDescriptor, Texture2D>(atlas, sprite, texture));
            }

            tuples = tuples.OrderBy(tuple => tuple.Item2.Name).ToList();

            // Sort them by name so that we can filter them by name and still keep sequential playback (e.g.: W000001_anim01_F001.png, W000001_anim02_F002.png, W000001_anim02_F003.png, ...)
            var filteredTuples = filterNameContains == null ? tuples : tuples.FindAll(tuple => tuple.Item2.Name.Contains(filterNameContains)).ToList();
            needToRefilter = false;

            do
            {
                if (needToRefilter)
                {
                    // Applies a filter change made during the previous pass's last Wait; a null
                    // filter keeps all frames, and an empty string also matches all.
                    filteredTuples = filterNameContains == null ? tuples : tuples.FindAll(tuple => tuple.Item2.Name.Contains(filterNameContains)).ToList();
                    needToRefilter = false;
                }

                if (filteredTuples.Count > 0)
                {
                    int startIndex;

                    if (StartNextSequenceFromRandomFrame)
                    {
                        // Range with int bounds excludes the maximum, so the start is any index
                        // from 0 to Count-1; the flag is consumed so only the next pass starts
                        // randomly.
                        startIndex = UnityEngine.Random.Range(0, filteredTuples.Count);
                        StartNextSequenceFromRandomFrame = false;
                    }
                    else
                        startIndex = 0;

                    for (int i = startIndex; i < filteredTuples.Count; i++)
                    {
                        // Not a mistake to recheck this each iteration: this provides a path for us to exit the loop early if needToRefilter gets flagged.
                        if (needToRefilter)
                        {
                            filteredTuples = filterNameContains == null ? tuples : tuples.FindAll(tuple => tuple.Item2.Name.Contains(filterNameContains)).ToList();
                            needToRefilter = false;

                            // When the new filter matches nothing, the pass ends early and still
                            // raises OnLoopPointReached.
                            if (filteredTuples.Count == 0)
                                break;

                            // Restarts from the first frame of the new list rather than keeping a
                            // position that may not fit it.
                            i = 0;
                        }

                        var (atlas, sprite, atlasTexture) = filteredTuples[i];

                        image.texture = atlasTexture;
                        containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.W);
                        containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.H);
                        containerTransform.localPosition = (Vector3.right * sprite.OCX) + (Vector3.up * sprite.OCY); // + because +Y is up instead of down
                        // Turns the pixel rect into a normalized UV rect: for example, sprite
                        // x=100, y=50, r=199, b=149 on a 1024x512 atlas gives W=H=100 and a rect
                        // of (0.098, 0.098, 0.098, 0.195).
                        image.uvRect = new Rect((float)sprite.X / atlas.Width, (float)sprite.Y / atlas.Height, (float)sprite.W / atlas.Width, (float)sprite.H / atlas.Height);

                        OnFrameProcessed?.Invoke();

                        yield return Wait;
                    }

                    OnLoopPointReached?.Invoke();
                }
                else
                {
                    // Yielding even when nothing matches keeps a looping sequence from spinning
                    // forever inside one frame.
                    yield return Wait;

                    OnLoopPointReached?.Invoke();
                }
            } while (Loop);
        }

        public override void Stop()
        {
            if (IsRunning)
            {
                if (isOriginalPositionSet)
                {
                    isOriginalPositionSet = false;
                }

                image.texture = null;
            }

            base.Stop();
        }
    }
}
