/*
 * Gives a button-callable method that passes one inspector-chosen integer setting to the settings
 * service's ResetSetting. The service is fetched in Start from an inspector-assigned convergence.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Converged;
using ZenbeRix.Common.SoundSystem.SoundController;

namespace Prividex.Code.Modules.UI.Settings
{
    class ResetIntSetting : MonoBehaviour
    {
        [SerializeField]
        private AbstractConvergence mainConvergence;
        [SerializeField]
        IntSettings setting;
        
        private ISettings settings;
        
        void Start()
        {
            settings = mainConvergence.Ask<ISettings> ();
        }
        /// <summary>
        /// Must not run before Start, because settings is assigned there.
        /// </summary>
        public void ResetSetting ()
        {
            settings.ResetSetting (setting);
        }
    }
}
