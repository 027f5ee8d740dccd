using System;
using System.Reflection;

namespace VelroLix
{
    /// <summary>Marks a field that InjectorUtil fills with the scene's asset of the field's type (and this name, if given).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RequireUnityObjectAttribute : Attribute
    {
        public readonly string Name;

        public RequireUnityObjectAttribute(string name = null)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Fills an object's [RequireUnityObject] fields from the scene's ScriptableObjectsStaticInterface; a field the scene
    /// holds nothing for stays empty (logged).
    /// </summary>
    public static class InjectorUtil
    {
        private static readonly MethodInfo _get = typeof(ScriptableObjectsStaticInterface).GetMethod(nameof(ScriptableObjectsStaticInterface.Get));

        public static T Inject<T>(this T target)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = field.GetCustomAttribute<RequireUnityObjectAttribute>();
                    if (attribute == null) continue;
                    try
                    {
                        field.SetValue(target, _get.MakeGenericMethod(field.FieldType).Invoke(null, new object[] { attribute.Name }));
                    }
                    catch (TargetInvocationException e) when (e.InnerException is ApplicationException)
                    {
                        UnityEngine.Debug.LogWarning($"InjectorUtil: {type.Name}.{field.Name} stays empty: {e.InnerException.Message}");
                    }
                }
            return target;
        }
    }
}
