/*
 * ScriptableObject asset holding one shared Cell. Setting Cell logs the previous and new values
 * when _verbose is on, and ResetState clears it to null.
 */
using UnityEngine;
using static VelroLix.LocationGraph1;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "CellValue", menuName = "TMagic/Location/Values/CellValue", order = 0)]
	public class CellValue : EditorBuildSimulatedScriptableObject, IStatefulPublisherInterface
	{
		[SerializeField] Cell _cell;
		[SerializeField] bool _verbose;
		
		
		public Cell Cell
		{
			get => _cell;
			set
			{
				if (_verbose)
					Debug.Log($"CellValue (verbose): setting value - {value}, previous - {_cell}");
				
				_cell = value;
			}
		}

		
		public void ResetState()
		{
			_cell = null;
		}
	}
}
