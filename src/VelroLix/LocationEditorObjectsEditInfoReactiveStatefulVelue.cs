/*
 * Lets reactive stateful values holding a LocationEditorObjectsEditInfo be created as assets from
 * the editor menu.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "LocationEditorObjectsEditInfoReactiveStatefulVelue", menuName = "TMagic/Values/Reactive Stateful/LocationEditorObjectsEditInfoReactiveStatefulVelue")]
    public class LocationEditorObjectsEditInfoReactiveStatefulVelue: ReactiveStatefulValueBase<LocationEditorObjectsEditInfo>
    {
    }
}
