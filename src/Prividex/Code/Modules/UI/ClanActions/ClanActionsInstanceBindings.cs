/*
 * Holds the inspector-assigned references that a clan action panel needs and exposes them
 * read-only. These are three object lists toggled per action type, two text fields and the commit
 * button. The getters return the serialized lists themselves, so callers change them in place.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ClanActions
{
    internal class ClanActionsInstanceBindings : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> activeInInviteMode;

        [SerializeField]
        private List<GameObject> activeInInviteConfirmMode;

        [SerializeField]
        private List<GameObject> activeInDismissMode;

        [SerializeField]
        private TextMeshProUGUI nicknameTextField;

        [SerializeField]
        private TextMeshProUGUI inviteConfirmTextField;

        [SerializeField]
        private Button commitButton;

        /// <summary>
        /// ClanActionsInstance.Setup shows each list only for its matching action type.
        /// </summary>
        internal List<GameObject> ActiveInInviteMode => activeInInviteMode;

        internal List<GameObject> ActiveInInviteConfirmMode => activeInInviteConfirmMode;

        internal List<GameObject> ActiveInDismissMode => activeInDismissMode;

        internal TextMeshProUGUI NicknameTextField => nicknameTextField;

        internal TextMeshProUGUI InviteConfirmTextField => inviteConfirmTextField;

        internal Button CommitButton => commitButton;
    }
}
