/*
 * Shakes the assigned transform in an endless one-second DOTween loop while enabled, and kills the
 * tween on disable.
 */
using DG.Tweening;
using UnityEngine;

namespace VelroLix {
    public class CarShaker : MonoBehaviour {
        private Tweener _ct;
        [SerializeField]
        private Transform _whatToShake;
        
        private void OnEnable() => _ct = _whatToShake.DOShakePosition(1f, 0.75f, 10, 90f, false, false).SetLoops(-1);
        private void OnDisable() => _ct.Kill();
    }
}
