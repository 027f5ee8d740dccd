/*
 * Shows a Texture2D in a UI Image by wrapping it in a full-rect sprite. Each replaced or leftover
 * texture goes to a disposal callback. SetTextureFromRemote can hide the image, asks a
 * caller-supplied fetch delegate for the texture, then passes the result through SetTexture and
 * restores the color. After OnDestroy, incoming textures skip the Image and go straight to the
 * callback.
 */
using System;
using com.rensavik.Unity.UI.DisposableImage.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using static com.rensavik.Unity.UI.DisposableImage.Abstractions.IDisposableImage;
using Object = UnityEngine.Object;

namespace com.rensavik.Unity.UI.DisposableImage
{
    internal class DisposableImage : AbstractDisposableImage
    {
        [SerializeField] private Image image;
        [SerializeField] private float pixelsPerUnit = 1f;
        [SerializeField] private uint extrude = 1;
        [SerializeField] private LayoutElement setLayoutMinWidth;
        [SerializeField] private LayoutElement setLayoutMinHeight;
        [SerializeField] private TextureWrapMode textureWrapMode = TextureWrapMode.Clamp;
        [SerializeField] private ColorBehaviour colorBehaviourWhileLoading = ColorBehaviour.InvisibleThenWhite;
        [SerializeField] private bool setNativeImageSize = true;

        private bool isDestroyed;

        private bool isTextureSet;

        private bool running;
        
        private Color originalColor;

        /// <summary>
        /// Only the most recent callback is kept, so a texture shown earlier is later handed to
        /// whichever callback was stored last.
        /// </summary>
        private Action<Texture2D> disposeTexture;
        
        /// <summary>
        /// The running guard makes originalColor a one-time capture; otherwise a second remote load
        /// would record the Color.clear set by the first.
        /// </summary>
        private void Run()
        {
            if (running)
            {
                return;
            }
            running = true;

            if (image == null)
            {
                throw new Exception("Image component is null, sorry.");
            }
            originalColor = image.color;
        }

        public override void SetTexture(Texture2D texture2D, Action<Texture2D> disposeTexture)
        {
            this.disposeTexture = disposeTexture;
        if (isDestroyed)
            {
                disposeTexture.Invoke(texture2D);
                return;
            }
            Run();
            // Releases the previous sprite and texture before replacing it, so nothing is left
            // behind when the image is reloaded.
            DisposeImageTexture();
            texture2D.wrapMode = textureWrapMode;
            // The rect spans the whole texture and the pivot is the bottom-left corner; a 256x128
            // texture at 1 pixel per unit becomes a 256x128-unit sprite.
            image.sprite = Sprite.Create(
                texture2D,
                new Rect(0f, 0f, texture2D.width, texture2D.height),
                Vector2.zero,
                pixelsPerUnit,
                extrude,
                SpriteMeshType.FullRect
            );

            if (setLayoutMinWidth != null)
            {
                // Min width is the texture's pixel width (256 in the example above), ignoring
                // pixelsPerUnit.
                setLayoutMinWidth.minWidth = texture2D.width;
            }
            
            if (setLayoutMinHeight != null)
            {
                setLayoutMinHeight.minHeight = texture2D.height;
            }

            if (setNativeImageSize)
            {
                image.SetNativeSize();
            }

            isTextureSet = true;
        }


        public override void SetTextureFromRemote(string url, FetchTexture fetchTexture, Action<Texture2D> disposeTexture,
            Action activateBlocker = null, Action deactivateBlocker = null)
        {
            this.disposeTexture = disposeTexture;
            Run();
            switch (colorBehaviourWhileLoading)
            {
                case ColorBehaviour.NoChange:
                    break;
                case ColorBehaviour.InvisibleThenWhite:
                case ColorBehaviour.InvisibleThenOriginal:
                    // Both "Invisible" modes hide the image until the fetched texture arrives.
                    image.color = Color.clear;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            activateBlocker?.Invoke();
            // The callback runs SetTexture, which hands the texture straight to disposeTexture if
            // the object was destroyed during the fetch; the image.color writes below are then
            // skipped.
            fetchTexture.Invoke(url, texture2D =>
            {
                SetTexture(texture2D, disposeTexture);
                // SetTexture may have disposed the texture because the object is gone, so the
                // color is left alone, but the blocker is still released.
                if (isDestroyed)
                {
                    deactivateBlocker?.Invoke();
                    return;
                }
                switch (colorBehaviourWhileLoading)
                {
                    case ColorBehaviour.NoChange:
                        break;
                    case ColorBehaviour.InvisibleThenWhite:
                        image.color = Color.white;
                        break;
                    case ColorBehaviour.InvisibleThenOriginal:
                        image.color = originalColor;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                deactivateBlocker?.Invoke();
            });
        }

        /// <summary>
        /// Disposing first and then setting isDestroyed sends later textures straight to the
        /// callback instead of the Image.
        /// </summary>
        private void OnDestroy()
        {
            DisposeImageTexture();
            isDestroyed = true;
        }

        private void DisposeImageTexture()
        {
            // Skips sprites this component never created, and ensures disposeTexture has been
            // stored before it is invoked.
            if (!isTextureSet) return;
            var texture = image?.sprite?.texture;
            if (texture != null)
            {
                // Only the sprite is destroyed here; the texture itself is left to the callback.
                Object.Destroy(image.sprite);
                image.sprite = null;
                disposeTexture.Invoke(texture);
            }
        }

        /// <summary>
        /// Chooses how the image color is handled before and after a remote load.
        /// </summary>
        private enum ColorBehaviour
        {
            NoChange,
            InvisibleThenWhite,
            InvisibleThenOriginal
        }
    }
}
