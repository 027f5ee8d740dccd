/*
 * Asset type for a RenderTexture on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/RenderTextureStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "RenderTextureStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "RenderTextureStatefulValue", order = 0)]
    public class RenderTextureStatefulValue : ReactiveStatefulValueBase<RenderTexture>
    {
        
    }
}
