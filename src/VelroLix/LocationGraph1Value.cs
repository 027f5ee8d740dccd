/*
 * ScriptableObject asset sharing one LocationGraph1. Initialize replaces Value with a fresh graph,
 * and Deinitialize sets it to null.
 */
using UnityEngine;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "LocationGraph1Value", menuName = "TMagic/Location/Values/LocationGraph1Value", order = 0)]
	public class LocationGraph1Value : EditorBuildSimulatedScriptableObject
	{
		public LocationGraph1 Value { get; private set; }
		

		public void Initialize() =>
			Value = new LocationGraph1();

		
		public void Deinitialize() =>
			Value = null;
	}
}
