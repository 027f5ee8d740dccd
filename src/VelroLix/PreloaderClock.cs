/*
 * Turns two preloader clock hands in discrete steps. Elapsed time restarts at each enable. The
 * minute hand's angle is time times velocity, rounded up to a multiple of the step, and the hour
 * hand uses a twelfth of that velocity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class PreloaderClock : MonoBehaviour
    {
        [SerializeField] private Image _arrowHours;
        [SerializeField] private Image _arrowMinutes;
        
        [SerializeField] [Tooltip("Градусы в секунду")] private float _clockVelocity = -90;
        
        [SerializeField] [Tooltip("Величина шага стрелки в градусах")] private float _quantValue = 30f;
        
        private float _timeCounter;

        /// <summary>
        /// Each enable starts both hands again from angle 0.
        /// </summary>
        private void OnEnable() => _timeCounter = 0f;

        private void Update()
        {
            _timeCounter += Time.deltaTime;
            
            // With the defaults -90 degrees per second and a 30-degree step, 0.5 s gives -45 / 30
            // = -1.5, rounded up to -1, so the hand is at -30 degrees.
            _arrowMinutes.transform.localRotation = 
                Quaternion
                .Euler
                (
                    0,
                    0,
                    Mathf.Ceil( _timeCounter * _clockVelocity                 / _quantValue ) * _quantValue
                );
            // At the same 0.5 s the hour hand gets -3.75 / 30 = -0.125, rounded up to 0, so it
            // holds still until the first 30-degree step.
            _arrowHours.transform.localRotation   = 
                Quaternion
                .Euler
                (
                    0,
                    0,
                    Mathf.Ceil( _timeCounter * (_clockVelocity / (float)12) / _quantValue ) * _quantValue
                );
        }
    }
}
