/*
 * Randomizes an Animator each time the component is enabled, so every re-enable rolls new values.
 * It first sets an optional random speed, then optionally jumps playback to a random normalized
 * start time.
 */
using UnityEngine;

namespace Prividex.Code.Common.Utils {
    internal class AnimationRandoms : MonoBehaviour {
        [SerializeField] private Animator animator;

        [Header("Random Start Time")]
        [SerializeField] private bool randomStartTimeEnabled;
        [SerializeField, Range(0f, 1f)] private float randomStartTimeFrom;
        [SerializeField, Range(0f, 1f)] private float randomStartTimeTo;

        [Header("Random Speed")]
        [SerializeField] private bool randomSpeedEnabled;
        [SerializeField] private float randomSpeedFrom;
        [SerializeField] private float randomSpeedTo;

        private void OnEnable () {
            if (randomSpeedEnabled) {
                animator.speed = Random.Range(randomSpeedFrom, randomSpeedTo);
            }

            if (randomStartTimeEnabled) {
                // The start bounds are in normalized time, so 0.25 starts a quarter of the way
                // through. Random.Range with floats can return either bound.
                animator.Play(0, -1, Random.Range(randomStartTimeFrom, randomStartTimeTo));
            }
        }
    }
}
