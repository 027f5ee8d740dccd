/*
 * Configures the bottom-right panel once, at Start. It reads four destination URLs from a provider
 * obtained through Convergence.Ask and hands each URL to the URL-opening component on its button.
 * It then subscribes to events on the sibling view. Fullscreen presses go to the fullscreen
 * controller, while grid and panorama clicks are re-raised as this class's own OnGridToggle and
 * OnPanoramaToggle events for outside listeners.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.OpenUrlWorkaround;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Modules.FullScreenController.Abstractions;

namespace Prividex.Code.Modules.UI.Frame.BottomRightButtonsPanel
{
public class BottomRightButtonsPanelController : ConvergedMonoBehaviour, IGridToggleNotifier, IPanoramaToggleNotifier
{
    public event Action OnGridToggle;
    public event Action OnPanoramaToggle;

    private void Start()
    {
        IFramePathsProvider framePathsProvider = Convergence.Ask<IFramePathsProvider>();
        string forumsUrl = framePathsProvider.GetPathToForums();
        string mapUrl = framePathsProvider.GetPathToMap();
        string bugReporterUrl = framePathsProvider.GetPathToBugReporter();
        string infoPortalUrl = framePathsProvider.GetPathToInfoPortal();

        BottomRightButtonsPanelBindings bindings = GetComponent<BottomRightButtonsPanelBindings>();
        // Each of the four link buttons is expected to carry an IOpenUrlButtonWorkaround
        // component. The view's click events for these buttons are not subscribed here, so opening
        // the link is left to that component, with "_blank" as the target.
        bindings.MapButton.GetComponent<IOpenUrlButtonWorkaround>()
            .SetUrl(mapUrl, "_blank");
        bindings.ForumsButton.GetComponent<IOpenUrlButtonWorkaround>()
            .SetUrl(forumsUrl, "_blank");
        bindings.BugReportButton.GetComponent<IOpenUrlButtonWorkaround>()
            .SetUrl(bugReporterUrl, "_blank");
        bindings.InfoPortalButton.GetComponent<IOpenUrlButtonWorkaround>()
            .SetUrl(infoPortalUrl, "_blank");

        var bottomRightButtonsPanelView = GetComponent<BottomRightButtonsPanelView>();
        // Fullscreen is tied to the view's pointer-down event, not to a click.
        bottomRightButtonsPanelView.OnFullscreenButtonDown += HandleFullscreenButtonDown;
        // These lambdas read OnGridToggle and OnPanoramaToggle at click time, so listeners added
        // after Start still receive toggles. With no listener attached, a click does nothing.
        bottomRightButtonsPanelView.OnGridButtonClick += () => OnGridToggle?.Invoke();
        bottomRightButtonsPanelView.OnPanoramaButtonClick += () => OnPanoramaToggle?.Invoke();
    }

    private void HandleFullscreenButtonDown()
    {
        // The fullscreen controller is looked up on every press rather than cached.
        Convergence.Ask<IFullScreenController>().ToggleFullScreen();
    }
}
}
