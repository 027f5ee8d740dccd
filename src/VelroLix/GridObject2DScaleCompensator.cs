/*
 * Stretches the y scale by 1/cos of the main camera's x tilt; at 60 degrees y doubles, and each
 * call applies the factor again.
 */
using UnityEngine;

namespace VelroLix
{
	public class GridObject2DScaleCompensator : MonoBehaviour
	{
		#region Public

		public void CompensateScale() => transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y / Mathf.Cos(Camera.main.transform.rotation.eulerAngles.x * Mathf.Deg2Rad), transform.localScale.z); 

		#endregion
	}
}
