// Stand-in for IUnified: a serialized container whose object (set as a scene file sets it) is handed out as TResult.
using System;
using UnityEngine;

[Serializable]
public abstract class IUnifiedContainer<TResult> where TResult : class
{
    [SerializeField] private UnityEngine.Object _object;

    /// <summary>The held object as the interface; null when it does not implement it.</summary>
    public TResult Interface => _object as TResult;
}
