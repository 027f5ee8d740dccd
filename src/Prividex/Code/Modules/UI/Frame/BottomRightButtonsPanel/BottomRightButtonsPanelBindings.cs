/*
 * Holds inspector-assigned references to the seven buttons of the bottom-right panel and exposes
 * them read-only, so that the view and controller on the same GameObject can fetch them with
 * GetComponent and attach listeners or URLs to them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame.BottomRightButtonsPanel
{
public class BottomRightButtonsPanelBindings: MonoBehaviour
{
    [SerializeField] private Button fullScreenButton;    
    [SerializeField] private Button forumsButton;
    [SerializeField] private Button mapButton;         
    [SerializeField] private Button gridButton;   
    [SerializeField] private Button bugReportButton;      
    [SerializeField] private Button panoramaButton;
    [SerializeField] private Button infoPortalButton;
    public Button FullScreenButton => fullScreenButton;
    public Button ForumsButton => forumsButton;
    public Button MapButton => mapButton;
    public Button GridButton => gridButton;
    public Button BugReportButton => bugReportButton;
    public Button PanoramaButton => panoramaButton;
    public Button InfoPortalButton => infoPortalButton;
}
}
