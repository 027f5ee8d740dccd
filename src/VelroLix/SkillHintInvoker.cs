/*
 * Publishes hint info for its skill when the pointer enters or hovers, and null on exit.
 */
using VelroLix.SkillTree;
using UnityEngine;

namespace VelroLix
{
    public class SkillHintInvoker : PointerMouseCursorBehaviour
    {
        [SerializeField]
        private Skill _skill;
        [SerializeField]
        private SkillHintInfosReactiveStatefulValue  _skillInfos;

        private bool _hintIsShowed;

        protected override void onPointerEnter()
        {
            onMouseOver();
        }

        protected override void onMouseOver()
        {
            // The flag keeps repeated hover events from republishing until exit resets it; nothing
            // is published before the skill is initialized.
            if(!_hintIsShowed && _skill.IsInitialized)
            {
                _hintIsShowed = true;

                _skillInfos.Publish(new SkillHintInfo(_skill.Mode, _skill.Cont, _skill.ParentCont, false, null, null));
            }
        }

        protected override void onMouseExit()
        {
            _hintIsShowed = false;
            _skillInfos.Publish(null);
        }
    }
}
