/*
 * Collects references to the paperdoll window's UI pieces (nameplate, health bar, avatar, item
 * slots, character and pet tabs, copy button), which are assigned in the Unity inspector through
 * serialized private fields. Other code in the assembly reads them through the matching internal
 * getters. No logic or state changes happen here.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Paperdoll {
    internal class PaperdollBindings : MonoBehaviour {
        [SerializeField]
        private GameObject nameplateRoot;

        [SerializeField]
        private TextMeshProUGUI nicknameField;

        [SerializeField]
        private TextMeshProUGUI levelField;

        [SerializeField]
        private AbstractSimpleHintInvoker nicknameHintInvoker;

        [SerializeField]
        private Image healthBarFiller;

        [SerializeField]
        private GameObject healthBarHinterGameObject;

        /// <summary>
        /// Kept as a plain string, and nothing here applies it as a format. Whatever placeholders
        /// it holds must match the arguments of the code that formats it.
        /// </summary>
        [SerializeField]
        private string healthBarHinterTextFormat;

        [SerializeField]
        private GameObject itemsContainer;

        [SerializeField]
        private RawImage avatar;

        [SerializeField]
        private GameObject[] slots;

        [SerializeField]
        private GameObject tabsRoot;

        [SerializeField]
        private TabGroup tabGroup;

        [SerializeField]
        private Tab characterTab;

        [SerializeField]
        private Tab petTab;

        [SerializeField]
        private GameObject characterPartRoot;

        [SerializeField]
        private GameObject petPartRoot;

        [SerializeField]
        private GameObject copyButtonRoot;

        [SerializeField]
        private Button copyButton;

        /// <summary>
        /// The getters have no setters, so other code cannot swap these references. The objects
        /// they point to can still be changed.
        /// </summary>
        internal GameObject NameplateRoot => nameplateRoot;

        internal TextMeshProUGUI NicknameField => nicknameField;

        internal TextMeshProUGUI LevelField => levelField;

        internal AbstractSimpleHintInvoker NicknameHintInvoker => nicknameHintInvoker;

        internal Image HealthBarFiller => healthBarFiller;

        internal GameObject HealthBarHinterGameObject => healthBarHinterGameObject;

        internal string HealthBarHinterTextFormat => healthBarHinterTextFormat;

        internal GameObject ItemsContainer => itemsContainer;

        internal RawImage Avatar => avatar;

        /// <summary>
        /// ToList builds a new list on each read. Adding, removing or reordering entries in the
        /// result leaves the serialized array untouched, and each access allocates a fresh list.
        /// </summary>
        internal List<GameObject> Slots => slots.ToList();

        internal GameObject TabsRoot => tabsRoot;

        internal TabGroup TabGroup => tabGroup;

        internal Tab CharacterTab => characterTab;

        internal Tab PetTab => petTab;

        internal GameObject CharacterPartRoot => characterPartRoot;

        internal GameObject PetPartRoot => petPartRoot;

        internal GameObject CopyButtonRoot => copyButtonRoot;

        internal Button CopyButton => copyButton;
    }
}
