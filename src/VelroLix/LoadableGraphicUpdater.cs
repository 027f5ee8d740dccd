/*
 * On each fast update, publishes the array element at the current index as the active graphic and
 * forces the player's alpha to 1.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LoadableGraphicUpdater : FastUpdatableMonoBehaviour
	{
		[SerializeField]
		LoadableGraphicArrayValue _array;
		[SerializeField]
		LoadableGraphicValue _lg;
		[SerializeField]
		IntValue _index;
        [SerializeField]
        LoadableGraphicPlayer _lgPlayer;
		protected override void FastUpdate()
		{
            // Nothing is published while the array is missing or empty.
            if (_array.Value == null || _array.Value.Length == 0) return;
			
			_lg.Publish(_array.Value[_index.Value]);
            _lgPlayer.SetAlpha(1f);
		}
	}
}
