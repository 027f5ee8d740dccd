/*
 * Holds the display data for one gem socket. SetData copies the image names, label, expiry and id
 * from the encrustation data, and the textures are set separately. Each texture setter raises its
 * own change event only for a different texture, so views redraw only when something changes.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// Display model for one gem socket, as ItemRuneModel is for the rune; the texture setters
    /// raise their events only when the texture changes.
    /// </summary>
    class ItemSocketModel : IItemSocketModel
    {
        /// <summary>
        /// Backing fields, so the setters can compare before assigning.
        /// </summary>
        private Texture2D backTexture;
        private Texture2D frontTexture;

        public event Action OnBackTextureChange;
        public event Action OnFrontTextureChange;
        public string BackImageName { get; private set; }

        public Texture2D BackTexture
        {
            get => backTexture;
            set
            {
                // Setting the same texture again raises nothing; any other value, null included,
                // is stored and announced.
                if (value != backTexture)
                {
                    backTexture = value;
                    OnBackTextureChange?.Invoke();
                }
            }
        }

        public Texture2D FrontTexture
        {
            get => frontTexture;
            set
            {
                if (value != frontTexture)
                {
                    frontTexture = value;
                    OnFrontTextureChange?.Invoke();
                }
            }
        }

        public string FrontImageName { get; private set; }
        public string LabelText { get; private set; }
        public int ExpiresIn { get; private set; }
        public long IncArtId { get; private set; }

        /// <summary>
        /// Touches neither texture and raises no event. The front name is taken from the data's
        /// FrontImageNameUnity value, and Text becomes LabelText.
        /// </summary>
        public void SetData(IItemEncrustationData encrustationData)
        {
            BackImageName = encrustationData.BackImageName;
            FrontImageName = encrustationData.FrontImageNameUnity;
            LabelText = encrustationData.Text;
            ExpiresIn = encrustationData.StoneExpire;
            IncArtId = encrustationData.IncArtId;
        }
    }
}
