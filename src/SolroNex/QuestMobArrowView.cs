/*
 * Bobs a graphic up and down on each FastUpdate call: the y of its local position follows a sine
 * of accumulated time, and x and z are kept.
 */
using VelroLix;
using UnityEngine;

namespace SolroNex
{
    public class QuestMobArrowView : FastUpdatableMonoBehaviour
    {
        [SerializeField] private float _speed = 2f;
        [SerializeField] private float _magnitude = 19f;
        [SerializeField] private float _height = 50f;
        [SerializeField] private Transform _graphicTransform;
        
        private float _timeCounter = 0f;
        
        protected override void FastUpdate()
        {
            _timeCounter += Time.deltaTime;
            var currentLocalPosition = _graphicTransform.localPosition;
            // With the defaults, y swings between 31 and 69 around a height of 50, and one cycle
            // lasts 2π/2, about 3.14 seconds.
            currentLocalPosition.y = _height + Mathf.Sin(_speed * _timeCounter) * _magnitude;
            _graphicTransform.localPosition = currentLocalPosition;
        }
    }
}
