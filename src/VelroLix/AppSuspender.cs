using UnityEngine;

namespace VelroLix
{
    public class AppSuspender : MonoBehaviour
    {
        float _originalScale;

        public void Suspend()
        {
            // Calling Suspend twice keeps the scale saved by the first call.
            if (Time.timeScale != 0)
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
