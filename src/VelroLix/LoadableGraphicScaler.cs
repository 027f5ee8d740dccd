/*
 * Links a slider to the uniform scale of a transform, mirrors the value as text and publishes it
 * as the shared scale value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
	public class LoadableGraphicScaler : MonoBehaviour
	{
		[SerializeField]
		Transform _scaledTransform;
		[SerializeField]
		Slider _slider;
		[SerializeField]
		float _minValue;
		[SerializeField]
		float _maxValue;
		[SerializeField]
		float _defaultValue;
		[SerializeField]
		Text _text;
		[SerializeField]
		FloatReactiveStatefulValue _scale;

		void Start()
		{
			_slider.minValue = _minValue;
			_slider.maxValue = _maxValue;
			// The listener is added before the default is assigned, so setting the default applies
			// the scale and publishes it whenever it differs from the slider's current value.
			_slider.onValueChanged.AddListener(onSliderChange);
			_slider.value = _defaultValue;
			_text.text = "x" + _defaultValue.ToString("n2");
		}
        
		void onSliderChange(float val)
		{
			// The same factor is applied on all three axes. For example, 1.5 shows as "x1.50".
			_scaledTransform.localScale = Vector3.one * val;
			_text.text = "x" + val.ToString("n2");
            _scale.Publish(val);
		}
	}

}
