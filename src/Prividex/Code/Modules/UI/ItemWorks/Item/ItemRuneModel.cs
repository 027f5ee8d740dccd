/*
 * Holds display data for an item's rune, copied from rune data by SetData. It also holds front and
 * back textures, which are assigned later and raise their own change events only when replaced by
 * a different texture. FrontImageName takes the rune data's Unity front image name, and ExpiresIn
 * takes RuneExpire.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    class ItemRuneModel : IItemRuneModel
    {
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
        public long ArticuleId { get; private set; }

        /// <summary>
        /// Copies names, label, expiry and articule id only. It raises no events and leaves both
        /// textures as they were.
        /// </summary>
        public void SetData(IItemRuneData runeData)
        {
            BackImageName = runeData.BackImageName;
            FrontImageName = runeData.FrontImageNameUnity;
            LabelText = runeData.Text;
            ExpiresIn = runeData.RuneExpire;
            ArticuleId = runeData.ArticuleId;
        }
    }
}
