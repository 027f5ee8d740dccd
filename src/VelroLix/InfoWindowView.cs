/*
 * Holds a text field for an info window; its Start does nothing.
 */
using com.rensavik.Unity.Converged;
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class InfoWindowView : ConvergedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

		void Start () {
			
		}
    }
}
