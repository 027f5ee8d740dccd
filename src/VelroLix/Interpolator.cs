using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// Brings its object's local position to the target it is given: over frames at the speed set (units a second),
    /// at once when the speed is 0.
    /// </summary>
    public class Interpolator : MonoBehaviour
    {
        [SerializeField] private float _speed;

        private Vector3? _target;

        public void SetTargetLocalPosition(Vector3 target)
        {
            _target = target;
            if (_speed <= 0f) transform.localPosition = target;
        }

        private void Update()
        {
            if (_target == null || _speed <= 0f) return;
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _target.Value, _speed * Time.deltaTime);
        }
    }
}
