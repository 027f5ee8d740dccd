/*
 * A UnityEvent with an int argument, marked serializable so it can be set up in the inspector.
 */
using System;
using UnityEngine.Events;
namespace VelroLix
{
    [Serializable] public class IntUnityEvent : UnityEvent<int> { }
    
}
