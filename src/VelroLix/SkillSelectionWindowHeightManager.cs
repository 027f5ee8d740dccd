/*
 * On each fast update, sets the target's height to a fixed 110 units plus the content's height
 * while the content is active, or to 110 alone when it is hidden, and keeps the width. For
 * example, content 300 high gives 410.
 */
using UnityEngine;

namespace VelroLix
{
    public class SkillSelectionWindowHeightManager:FastUpdatableMonoBehaviour
    {
        private const float _constant = 110;
        
        [SerializeField] private RectTransform _content = null;
        [SerializeField] private RectTransform _target = null;

        protected override void FastUpdate()
        {
            if (_content.gameObject.activeSelf)
                _target.sizeDelta = new Vector2(_target.sizeDelta.x, _constant + _content.sizeDelta.y);
            else
                _target.sizeDelta = new Vector2(_target.sizeDelta.x, _constant);
        }
    }
}
