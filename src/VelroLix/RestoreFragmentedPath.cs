/*
 * Declares an animator state behaviour that adds nothing to LocationStateBase.
 */
using UnityEngine;

namespace VelroLix {
	public class RestoreFragmentedPath : LocationStateBase {
	}
}
