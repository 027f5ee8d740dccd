/*
 * Wires a button to open the character-info window for whichever player id a sibling provider
 * reports. Awake asserts that the references are set, finds the IPlayerIdProvider component and
 * adds a click listener that asks Convergence for the launcher on each click.
 */
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine.Assertions;

namespace Prividex.Code.Modules.UI.CharacterInfo
{
    internal class CharacterInfoButton : ConvergedMonoBehaviour
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        private GameObject playerIdProviderGameObject;

        protected override void Awake()
        {
            base.Awake();

            Assert.IsNotNull(playerIdProviderGameObject, "playerIdProviderGameObject is null, sorry.");

            // The provider is looked up once here. The lambda below captures it, so GetPlayerId
            // runs at click time and picks up the current id, not the id at Awake.
            var playerIdProvider = playerIdProviderGameObject.GetComponent<IPlayerIdProvider>();

            Assert.IsNotNull(playerIdProvider, "playerIdProviderGameObject does not have IPlayerIdProvider component, sorry.");

            Assert.IsNotNull(button, "button is null, sorry.");

            button.onClick.AddListener(() => Convergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(playerIdProvider.GetPlayerId()));
        }
    }
}
