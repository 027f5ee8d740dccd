/*
 * Asset-menu value container typed to CameraLocationRig; the rig publishes itself into it on
 * Initialize.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "CameraLocationRigValue", menuName = "TMagic/Values/Simple/CameraLocationRigValue")]
    public class CameraLocationRigValue : ValueBase<CameraLocationRig>
    {
    }
}
