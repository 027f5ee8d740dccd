/*
 * Fills one row of a building's level list from a BuildLevel: it starts an asynchronous texture
 * load for the picture and writes the level, money value and description labels. Its event passes
 * each loaded texture to whoever subscribed, here the info tab.
 */
using System;
using ZenbeRix.Common.Universal;
using ZenbeRix.IslandBuilder.Scripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.InfoTab
{
    public class IslandBuilderBuildingLevelItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        
        [SerializeField] private TextMeshProUGUI _levelLabel;
        
        [SerializeField] private TextMeshProUGUI _moneyLabel;
        
        [SerializeField] private TextMeshProUGUI _descriptionLabel;


        public event Action<Texture> OnLoadedTexture;
        
        public void UpdateView(BuildLevel model)
        {
            // The picture path is prefixed with files/. The image is enabled only inside the
            // callback, so it stays hidden until the texture has arrived.
            LoadingUtils.LoadTextureDataFromStaticHost(_image, $"files/{model.Pic}", (Texture2D texture) => {
                OnLoadedTexture?.Invoke(texture);
                _image.enabled = true;
            });
            
            _levelLabel.text = model.Level + " " + Shortcuts.Localization.GetLocalizedString("IslandBuild.level");
            _moneyLabel.text = model.ResMaxValue.ToString();
            _descriptionLabel.text = model.Description;
        }
    }
}
