/*
 * Menu path constants used by CreateAssetMenu attributes across the value assets; the nested
 * prefixes build on ValuesPrefix, so PrividexValuesPrefix is "ElteDex/Values/Simple/Prividex/".
 */
namespace VelroLix
{
    public class AllScriptableObjectsValues
    {
        public const string ValuesPrefix = "ElteDex/Values/Simple/";
        public const string PrividexValuesPrefix = ValuesPrefix + "Prividex/";
        public const string EnumValuesPrefix = ValuesPrefix + "Enums/";
        public const string UnityEventValuesPrefix = ValuesPrefix + "UnityEvents/";
        public const string CollectionsGenericPrefix = ValuesPrefix + "Collections/Generic/";
        /// <summary>
        /// The two reactive prefixes start from the ElteDex root, not from ValuesPrefix, so those
        /// assets sit outside the Simple folder.
        /// </summary>
        public const string ReactiveStatefulValuesPrefix = "ElteDex/Values/Reactive Stateful/";
        public const string ReactiveStatelessValuesPrefix = "ElteDex/Values/Reactive Stateless/";
    }
}
