/*
 * A Unity component whose Awake sets up a half-second wait and an empty texture set, stores the
 * main renderer's starting position and limits the frame rate to 30. Go only raises onWorkStart,
 * so the work runs in that event's listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Prividex.Code.Modules.Locations.Objects.LegacyObjectsConverter
{
    public class LegacyObjectsConverter : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer mainRenderer;
        [SerializeField]
        private SpriteRenderer regionRenderer;
        
        [SerializeField]
        private Camera renderCamera;

         [SerializeField]
        private UnityEvent onWorkStart;
        [SerializeField]
        private UnityEvent onWorkEnd;
        
        private const float factor = 100;
        private float cameraSize;
        private int currentScreenWidth;
        private int currentScreenHeight;
        private int newScreenWidth;
        private int newScreenHeight;
        private WaitForSeconds wait;
        private HashSet<Texture2D> texturesToDestroy;
        private Vector3 originalPosition;
        
        void Awake()
        {
            wait = new WaitForSeconds(0.5f);
            texturesToDestroy = new HashSet<Texture2D>();
            // mainRenderer must be assigned in the inspector before Awake runs; otherwise this
            // line throws.
            originalPosition = mainRenderer.gameObject.transform.position;
            // This setting applies to the whole application, not just this object.
            Application.targetFrameRate = 30;
        }

        public void Go()
        {
            onWorkStart.Invoke();
        }

        private static Vector2 AbsVector(Vector2 vector2)
        {
            return new Vector2(Mathf.Abs(vector2.x),Mathf.Abs(vector2.y));
        }

        private static Vector3 AbsVector(Vector3 vector3)
        {
            // The two-argument constructor sets z to 0, so (-1, 2, -3) becomes (1, 2, 0).
            return new Vector3(Mathf.Abs(vector3.x), Mathf.Abs(vector3.y));
        }
    }
}
