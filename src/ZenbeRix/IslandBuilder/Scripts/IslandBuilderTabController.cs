/*
 * Holds a tab model and runs the overridable OnSettedTabModel hook on each assignment; SaveTexture
 * forwards a texture to OnLoadedTexture subscribers.
 */
using System;
using ZenbeRix.IslandBuilder.Scripts.Common;
using UnityEngine;

public class IslandBuilderTabController : MonoBehaviour
{
    public event Action<Texture> OnLoadedTexture;
    
    private IslandBuilderTab _tabModel;
    public IslandBuilderTab TabModel
    {
        get => _tabModel;
        set
        {
            // Assigning the same model again still runs the hook.
            _tabModel = value;
            OnSettedTabModel();
        }
    }

    public virtual void OnSettedTabModel()
    {
    }

    
    public void SaveTexture(Texture texture)
    {
        OnLoadedTexture?.Invoke(texture);
    }
}
