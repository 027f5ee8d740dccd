/*
 * Fills one key/value row of a pet's info list from its model. It also switches the row background
 * between fully opaque and fully transparent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Pet.Scripts
{
    public class PetInfoItemCompound : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI keyLabel;
        [SerializeField] private TextMeshProUGUI valueLabel;

        private PetXmlStructures.Info model;

        public PetXmlStructures.Info Model
        {
            get => model;
            set
            {
                model = value;
                keyLabel.text = model.Key;
                valueLabel.text = model.Value.ToString();
                // A non-empty MaxValue is appended, so Value 5 with MaxValue "10" reads "5/10".
                if (!string.IsNullOrEmpty(model.MaxValue))
                {
                    valueLabel.text += "/" + model.MaxValue;
                }
            }
        }

        public void SetBgAlpha(bool value)
        {
            // Color is a value type, so the edited copy has to be written back to the Image.
            var color = gameObject.GetComponent<Image>().color;
            color.a = value?1:0;
            gameObject.GetComponent<Image>().color = color;
        }
    }
}
