/*
 * Extension shortcuts for Object.Destroy and DestroyImmediate, plus one that destroys the whole
 * GameObject behind a component or GameObject. Any other object type raises ApplicationException.
 */
using UnityEngine;

namespace VelroLix
{
	public static class UnityEngineObjectsExtensions
	{

		public static void Destroy(this UnityEngine.Object whatToDestroy) => Object.Destroy(whatToDestroy);
		public static void DestroyImmediate(this UnityEngine.Object whatToDestroy) => Object.DestroyImmediate(whatToDestroy);

		public static void DestroyGameObject(this UnityEngine.Object whatToDestroy)
		{
			if (whatToDestroy is UnityEngine.Component) Object.Destroy((whatToDestroy as UnityEngine.Component).gameObject);
			else if (whatToDestroy is GameObject) Object.Destroy(whatToDestroy as GameObject);
			else throw new System.ApplicationException("UnityEngineObjectsExtensions: whatToDestroy is not a gameObject nor a component! It's " + whatToDestroy.GetType().FullName + "!");
		}
	}
}
