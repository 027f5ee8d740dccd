/*
 * Holds one NewLocationGraph: Initialize creates and injects it into Value, and Deinitialize
 * unregisters, deinitializes and then clears it.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "NewLocationGraphValue", menuName = "TMagic/Location/Values/NewLocationGraphValue")]
    public class NewLocationGraphValue : EditorBuildSimulatedScriptableObject
    {
        [SerializeField]
        private StringValue _cookieString = null;

        public NewLocationGraph Value { get; private set; }


        public void Initialize()
        {
            Debug.Log("NewLocationGraph Initialize");

            Value = InjectorUtil.Inject(new NewLocationGraph());
        }

        public void Deinitialize()
        {
            Debug.Log("NewLocationGraph Deinitialize 1");

            // Skips teardown when Initialize never ran or Deinitialize already ran, since Value is
            // null in both cases.
            if (Value != null)
            {
                Debug.Log("NewLocationGraph Deinitialize 2");

                Value.UnregisterAll();
                Value.Deinitialize();
                // Clearing Value makes a repeated Deinitialize do nothing.
                Value = null;
            }
        }
    }
}
