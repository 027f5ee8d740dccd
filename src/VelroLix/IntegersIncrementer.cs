/*
 * Reads the current integer from a reactive stateful value, publishes it plus one to that value's
 * subscribers, and returns the new number to the caller.
 */
using UnityEngine;
using UniRx;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "IntegersIncrementer", menuName = "ElteDex/Tools/IntegersIncrementer")]
    public class IntegersIncrementer : ScriptableObject
    {
        [SerializeField] private IntReactiveStatefulValue _valueToIncrement;

        public int Increment()
        {
            var newValue = _valueToIncrement.Value + 1;
            _valueToIncrement.Publish(newValue);
            return newValue;
        }
    }
}
