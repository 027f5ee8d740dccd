/*
 * Base Unity component whose subclasses define how UI is blocked and unblocked.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI;

public abstract class AbstractUiBlocker : MonoBehaviour
{
    public abstract void BlockUI();
    public abstract void UnblockUI();
}
