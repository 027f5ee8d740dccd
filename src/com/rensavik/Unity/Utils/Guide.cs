/*
 * Destroys the GameObject it sits on as soon as that object's Awake runs.
 */
using UnityEngine;

namespace com.rensavik.Unity.Utils
{
    public class Guide : MonoBehaviour
    {
        private void Awake()
        {
            Destroy(gameObject);
        }
    }
}
