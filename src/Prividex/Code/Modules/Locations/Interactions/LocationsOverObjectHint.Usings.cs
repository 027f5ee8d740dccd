using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Locations.Interactions
{
}
