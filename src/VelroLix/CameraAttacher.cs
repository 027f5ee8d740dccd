/*
 * Sets the attached Canvas's render camera to the main camera and its plane distance to 99.
 */
using UnityEngine;

namespace VelroLix
{
	public class CameraAttacher : MonoBehaviour
	{
		private void Start()
		{
			GetComponent<Canvas>().worldCamera = Camera.main;
			GetComponent<Canvas>().planeDistance = 99;
		}
	}
}
