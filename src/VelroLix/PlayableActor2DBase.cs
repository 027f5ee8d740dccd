/*
 * Picks a 2D animation from a 3D heading: Act snaps the direction to the nearest of eight compass
 * vectors on the x/z plane. It then chooses a walk clip when magnitude is positive or a breathing
 * clip otherwise, and hands the choice to the subclass's act.
 */
using UnityEngine;

namespace VelroLix {
    public abstract class PlayableActor2DBase : FastUpdatableActorViewBase {
        private readonly Vector3 _topVector = Vector3.forward;
        private readonly Vector3 _backVector = Vector3.back;
        private readonly Vector3 _leftVector = Vector3.left;
        private readonly Vector3 _rightVector = Vector3.right;
        private readonly Vector3 _topLeftVector = (Vector3.forward + Vector3.left).normalized;
        private readonly Vector3 _topRightVector = (Vector3.forward + Vector3.right).normalized;
        private readonly Vector3 _backLeftVector = (Vector3.back + Vector3.left).normalized;
        private readonly Vector3 _backRightVector = (Vector3.back + Vector3.right).normalized;
        /// <summary>
        /// Reused by every formatDirection call rather than allocated per call.
        /// </summary>
        private (float magnitude, Vector3 vector)[] candidateDirections = new (float magnitude, Vector3 vector)[8];

        public abstract void act(PlayableActorsAnimation animation);
        public override void Act(Vector3 direction, float magnitude) {
            var foramatted = formatDirection(direction);
            var anim = PlayableActorsAnimation.IdleBreath;
            // Back always gives IdleBreath whatever the magnitude, and forward has no branch, so
            // it also keeps IdleBreath.
            if(foramatted == _backVector)
                anim = PlayableActorsAnimation.IdleBreath;
            else if(foramatted == _rightVector) anim = magnitude > 0f ? PlayableActorsAnimation.WalkRight : PlayableActorsAnimation.BreathRight;
            else if(foramatted == _leftVector) anim = magnitude > 0f ? PlayableActorsAnimation.WalkLeft : PlayableActorsAnimation.BreathLeft;
            else if(foramatted == _backRightVector) anim = magnitude > 0f ? PlayableActorsAnimation.WalkDownRight : PlayableActorsAnimation.BreathDownRight;
            else if(foramatted == _backLeftVector) anim = magnitude > 0f ? PlayableActorsAnimation.WalkDownLeft : PlayableActorsAnimation.BreathDownLeft;
            else if(foramatted == _topRightVector) anim = magnitude > 0f ? PlayableActorsAnimation.WalkUpRight : PlayableActorsAnimation.BreathUpRight;
            else if(foramatted == _topLeftVector) anim = magnitude > 0f ? PlayableActorsAnimation.WalkUpLeft : PlayableActorsAnimation.BreathUpLeft;
            act(anim);
        }

        /// <summary>
        /// Nearest candidate by Euclidean distance: (0.6, 0, -0.8) lies about 0.63 from back but
        /// about 0.14 from back-right, so back-right wins.
        /// </summary>
        private Vector3 formatDirection(Vector3 direction) {
            candidateDirections[0] = ((direction - _topVector).magnitude, _topVector);
            candidateDirections[1] = ((direction - _backVector).magnitude, _backVector);
            candidateDirections[2] = ((direction - _leftVector).magnitude, _leftVector);
            candidateDirections[3] = ((direction - _rightVector).magnitude, _rightVector);
            candidateDirections[4] = ((direction - _topLeftVector).magnitude, _topLeftVector);
            candidateDirections[5] = ((direction - _topRightVector).magnitude, _topRightVector);
            candidateDirections[6] = ((direction - _backLeftVector).magnitude, _backLeftVector);
            candidateDirections[7] = ((direction - _backRightVector).magnitude, _backRightVector);

            float min = float.MaxValue;
            Vector3 minDirection = default;

            for(int i = 0; i < candidateDirections.Length; i++) {
                // Strict less-than keeps the earliest candidate on ties, so a zero vector, equally
                // far from all eight, snaps to forward.
                if(candidateDirections[i].magnitude < min) {
                    min = candidateDirections[i].magnitude;
                    minDirection = candidateDirections[i].vector;
                }
            }

            return minDirection;
        }
    }
}
