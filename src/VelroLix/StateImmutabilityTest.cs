/*
 * A StateMachineBehaviour that can snapshot the public fields and properties of configured objects
 * as JSON text and format a snapshot for logging. getState goes through each object's public
 * instance and static members, skips those marked with MutableStateAttribute, and records name,
 * type, owner and JSON value. enumerate turns those records into text with one line per value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VelroLix
{
    public class StateImmutabilityTest : StateMachineBehaviour
    {
        [NonSerialized] private TestableValue[] _lastState;
        [SerializeField] private Object[] _testables;
        
        public void Test()
        {
        }

        /// <summary>
        /// Writes one CRLF-terminated line per value; an empty array gives an empty string.
        /// </summary>
        private string enumerate(TestableValue[] values)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < values.Length; i++)
            {
                sb.Append($"{values[i].ParentName}({values[i].ParentType}).{values[i].Name}({values[i].Type}) = {values[i].Value}\r\n");
            }

            return sb.ToString();
        }
        
        private TestableValue[] getState(Object[] testables)
        {
            var stateSet = new List<TestableValue>();
            
            for (int i = 0; i < testables.Length; i++)
            {
                var testable = testables[i];
                var type = testable.GetType();

                // FlattenHierarchy adds the public static members of base types. Any attribute
                // whose type is assignable to MutableStateAttribute excludes a member, so
                // subclasses of that attribute exclude it too.
                var members = type
                    .GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                    .Where(m => m is FieldInfo || m is PropertyInfo)
                    .Where(m => m.CustomAttributes.Count(customAttributeData => typeof(MutableStateAttribute)
                        .IsAssignableFrom(customAttributeData.AttributeType)) == 0)
                    .ToArray();

                var parentName = type.FullName;
                var parentType = testable.name;

                for (int j = 0; j < members.Length; j++)
                {
                    var member = members[j];
                    var testableValue = new TestableValue();

                    testableValue.Name = member.Name;
                    testableValue.Type = member is FieldInfo
                        ? (member as FieldInfo).FieldType.FullName
                        : (member as PropertyInfo).PropertyType.FullName;

                    testableValue.ParentName = parentType;
                    testableValue.ParentType = parentName;

                    try
                    {
                        // Property getters run here, so their side effects or exceptions happen
                        // during the snapshot. An ArgumentException is logged and rethrown, which
                        // aborts the whole snapshot.
                        testableValue.Value = JsonUtility.ToJson(member is FieldInfo
                            ? (member as FieldInfo).GetValue(testable)
                            : (member as PropertyInfo).GetValue(testable));
                    }
                    catch (ArgumentException)
                    {
                        Debug.LogError($"[StateImmutabilityTest] ArgumentException - can't make Json from {testableValue.ParentType}->{testableValue.Type} value!");
                        throw;
                    }

                    stateSet.Add(testableValue);
                }
            }

            var computedState = stateSet.ToArray();
            
            return computedState;
        }
    }
}
