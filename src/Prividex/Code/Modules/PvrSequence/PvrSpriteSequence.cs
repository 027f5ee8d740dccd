/*
 * Plays the loaded atlases as a frame animation on a SpriteRenderer. It uses the same flatten,
 * sort, filter and loop flow as the RawImage player, but it builds a Sprite for each frame. Each
 * frame's Sprite is cut from the atlas texture and assigned to the renderer, and the Sprite it
 * replaced is destroyed, so only one generated Sprite is held at a time. The renderer's local
 * position is saved on the first Play and moved by each frame's offset; Stop puts it back, clears
 * the sprite and destroys the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Modules.PvrSequence.Json;
using UnityEngine;
using UnityEngine.Rendering;

namespace Prividex.Code.Modules.PvrSequence
{
    class PvrSpriteSequence : PvrSequenceBase
    {
        [SerializeField] SpriteRenderer spriteRenderer;

        public override event Action OnLoopPointReached;
        public override event Action OnFrameProcessed;

        bool isOriginalPositionSet;
        Vector3 originalPosition;
        /// <summary>
        /// The Sprite currently on the renderer, kept so the next frame or Stop can destroy it.
        /// </summary>
        Sprite lastGeneratedSprite;

        string filterNameContains;
        public override string FilterNameContains
        {
            get => filterNameContains;
            set
            {
                if (filterNameContains != value)
                {
                    filterNameContains = value;
                    // Only a real change flags a refilter; the loop then rebuilds the list and
                    // restarts from its first match.
                    needToRefilter = true;
                }
            }
        }

        bool needToRefilter;

        protected override System.Collections.IEnumerator Play()
        {
            // The position is captured only once until Stop clears the flag, so the frame offsets
            // applied later never become the saved home position.
            if(!isOriginalPositionSet)
            {
                originalPosition = spriteRenderer.transform.localPosition;
                isOriginalPositionSet = true;
            }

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
                    filteredTuples = filterNameContains == null ? tuples : tuples.FindAll(tuple => tuple.Item2.Name.Contains(filterNameContains)).ToList();
                    needToRefilter = false;
                }

                if (filteredTuples.Count > 0)
                {
                    int startIndex;

                    if (StartNextSequenceFromRandomFrame)
                    {
                        // Int Range excludes the maximum, giving a start from 0 to Count-1; the
                        // flag is cleared so only this pass starts randomly.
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

                            // A filter that now matches nothing ends the pass early, still
                            // followed by OnLoopPointReached.
                            if (filteredTuples.Count == 0)
                                break;

                            i = 0;
                        }

                        var (atlas, sprite, atlasTexture) = filteredTuples[i];

                        var spriteRect = new Rect(sprite.X, sprite.Y, sprite.W, sprite.H);
                        var spritePivot = Vector2.zero; // bottom-left corner
                        // With a zero pivot and one pixel per unit, a 100x100 sprite spans 100
                        // world units up and to the right of the renderer's position at unit
                        // scale.
                        var pixelsPerUnit = 1.0f;

                        // A new Sprite is created on every frame shown; the previous one is
                        // destroyed once replaced.
                        var generatedSprite = Sprite.Create(atlasTexture, spriteRect, spritePivot, pixelsPerUnit, 0, SpriteMeshType.FullRect);

                        spriteRenderer.sprite = generatedSprite;
                        // The old Sprite is destroyed only after the renderer holds the new one,
                        // so the renderer never points at a destroyed Sprite.
                        if (lastGeneratedSprite != null)
                            UnityEngine.Object.Destroy(lastGeneratedSprite);
                        lastGeneratedSprite = generatedSprite;
                        // The offset replaces the position rather than adding to it, so Stop
                        // restores the saved original to undo it.
                        spriteRenderer.transform.localPosition = Vector3.right * sprite.OCX + Vector3.up * sprite.OCY; // + because +Y is up instead of down

                        OnFrameProcessed?.Invoke();

                        yield return Wait;
                    }

                    OnLoopPointReached?.Invoke();
                }
                else
                {
                    // Waiting before the event keeps an empty looping sequence from spinning
                    // inside one frame.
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

                    spriteRenderer.transform.localPosition = originalPosition;
                }

                // The sprite is cleared before it is destroyed so the renderer is not left holding
                // the destroyed Sprite.
                spriteRenderer.sprite = null;
                if (lastGeneratedSprite != null)
                {
                    UnityEngine.Object.Destroy(lastGeneratedSprite);
                    lastGeneratedSprite = null;
                }
            }

            base.Stop();
        }
    }
}
