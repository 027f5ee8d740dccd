/*
 * Shows red, green and blue gem counts with a background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class SkillHintGems: MonoBehaviour
    {
        [SerializeField]
        private Image _bg;
        [SerializeField]
        private GameObject _red;
        [SerializeField]
        private GameObject _redCount;
        [SerializeField]
        private GameObject _green;
        [SerializeField]
        private GameObject _greenCount;
        [SerializeField]
        private GameObject _blue;
        [SerializeField]
        private GameObject _blueCount;

        public void Show(int r,int g,int b, Sprite bg)
        {
            processGem(r, _red, _redCount);
            processGem(g, _green, _greenCount);
            processGem(b, _blue, _blueCount);

            _bg.sprite = bg;
        }

        /// <summary>
        /// A zero count hides both icon and count object. Any other value, negative included, shows
        /// both and writes the number into the first text found under the count object.
        /// </summary>
        private void processGem(int c, GameObject image, GameObject text)
        {
            if (c == 0)
            {
                image.SetActive(false);
                text.SetActive(false);
            }
            else
            {
                image.SetActive(true);
                text.SetActive(true);

                text.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = c.ToString();
            }
        }
    }
}
