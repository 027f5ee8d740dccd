using UnityEngine;

namespace VelroLix
{
    public class AppSuspender : MonoBehaviour
    {
        float _originalScale;

        public void Suspend()
        {
            // Calling Suspend twice saves 0, and Unsuspended then leaves time stopped.
            _originalScale = Time.timeScale;
            Time.timeScale = 0;
            Debug.Log("Suspended");
        }

        public void Unsuspended()
        {
            Time.timeScale = _originalScale;
            _originalScale = 0f;
            Debug.Log("Unsuspended");
        }
        
    }
}
