/*
 * Registers itself with the convergence container as the clans service while alive and opens,
 * queries and closes the clans window through the UI manager. Showing a clan first closes any open
 * clans window, then opens a fresh one and passes it the clan id as a string. ShowMyClanInfo uses
 * the current player's clan id.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Modules.UI.Clans.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Clans
{
  internal class ClansLauncher : MonoBehaviour,
                                 IClans
  {
    [SerializeField] private AbstractConvergence convergence;

    private void Awake()
    {
      convergence.Register(this);
    }

    private void OnDestroy()
    {
      // The null-conditional guards against a convergence reference that is already null at
      // teardown.
      convergence?.Unregister(this);
    }

    public void ShowMyClanInfo()
    {
      ShowClanInfo(convergence.Ask<ICurrentPlayerModelProvider>()
                              .GetPlayerModel().ClanId);
    }

    public void ShowClanInfo(int clanId)
    {
      var uiManager = convergence.Ask<IUiManager>();
      // At most one clans window is open after this, because any existing instance is closed
      // before the new one opens.
      uiManager.CloseUiInstancesByType(Uis.Clans);
      var clans = uiManager.OpenArbitraryUi(Uis.Clans)
                           .GetComponent<ClansInstance>();
      clans.ShowClanInfo(clanId.ToString());
    }

    public bool IsOpen => convergence.Ask<IUiManager>()
                                     .IsUiTypeOpen(Uis.Clans);

    public void Close()
    {
      convergence.Ask<IUiManager>().CloseUiInstancesByType(Uis.Clans);
    }
  }
}
