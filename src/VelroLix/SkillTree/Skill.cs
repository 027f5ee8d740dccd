/*
 * Shows a skill's icon for the skill data it is given. Initialize stores that data, picks the
 * entry for the current level and asks a texture provider to fetch its picture from the main host.
 * The image's sprite is set when the texture arrives. The host-name and texture providers are
 * looked up from Convergence on the first load and kept for later loads.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.SkillTree
{
    public class Skill : ConvergedMonoBehaviour
    {
        const string _iconsPath = "files/spells";

        public Cont Cont { get; private set; }

        public Cont ParentCont { get; private set; }

        public Mode Mode { get; private set; }

        /// <summary>
        /// Set before anything else in Initialize, so it reads true even when the level lookup or
        /// texture request that follows throws.
        /// </summary>
        public bool IsInitialized { get; private set; }

        [SerializeField] private Image _image;

        private IMainHostNameProvider mainProvider;
        private ITextureProvider textureProvider;
        /// <summary>
        /// Makes the provider lookup run once per instance rather than on every icon load.
        /// </summary>
        private bool providersInited = false;

        public void Initialize(Cont cont, Cont parentCont = null, Mode mode = Mode.Full)
        {
            IsInitialized = true;

            Cont = cont;
            ParentCont = parentCont;
            Mode = mode;

            // Cur_level is one-based, so level 3 reads Level[2]; level 1, 0 or a negative level
            // all read Level[0].
            int curLvIdx = Mathf.Clamp(cont.Cur_level.ToInt32() - 1, 0, cont.Level.Count);

            Level level = cont.Level[curLvIdx];

            string url = Path.Combine(_iconsPath, level.Pic);

            LoadTextureData(_image, url);
        }

        void LoadTextureData(Image img, string path)
        {
            if (!providersInited)
                InitProviders();

            textureProvider.GetRemoteTextureAsync(mainProvider.GetMainHostUrl() + path, delegate (Texture2D texture)
            {
                // Unity's overloaded null check makes a destroyed component or Image compare equal
                // to null, so a texture that arrives after destruction is dropped.
                if (this != null && img != null)
                {
                    // The sprite covers the whole texture, has a centred pivot and uses 1 pixel
                    // per unit.
                    img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
                }
            }, false);
        }

        private void InitProviders()
        {
            // When Convergence is still null, Run is called before either provider is asked for.
            if (Convergence == null)
                Run();

            if (mainProvider == null)
                mainProvider = Convergence.Ask<IMainHostNameProvider>();

            if (textureProvider == null)
                textureProvider = Convergence.Ask<ITextureProvider>();

            providersInited = true;
        }
    }
}
