/*
 * Turns raw button input into internal C# events. In Awake it looks up the bindings on the same
 * GameObject and attaches one listener per button. Six buttons use onClick, while the fullscreen
 * button gets a PointerDown entry added to its EventTrigger. Every listener invokes its event
 * through ?., so input with no subscriber does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.Frame.BottomRightButtonsPanel
{
public class BottomRightButtonsPanelView: MonoBehaviour
{
    private BottomRightButtonsPanelBindings bindings;
    
    internal event Action OnFullscreenButtonDown;
    internal event Action OnForumsButtonClick;
    internal event Action OnMapButtonClick;
    internal event Action OnGridButtonClick;    
    internal event Action OnBugReportButtonClick;    
    internal event Action OnPanoramaButtonClick;
    internal event Action OnInfoPortalButtonClick;
    
    private void Awake()
    {
        bindings = GetComponent<BottomRightButtonsPanelBindings>();

        // The entry fires on press rather than on release, unlike the onClick listeners below.
        EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
        pointerDownEntry.eventID = EventTriggerType.PointerDown;
        pointerDownEntry.callback.AddListener((BaseEventData _) => { OnFullscreenButtonDown?.Invoke(); });

        // The fullscreen button must already have an EventTrigger component. If it does not,
        // GetComponent returns null and this line throws.
        bindings.FullScreenButton.GetComponent<EventTrigger>().triggers.Add(pointerDownEntry);

        bindings.ForumsButton.onClick.AddListener(() => { OnForumsButtonClick?.Invoke(); });
        bindings.MapButton.onClick.AddListener(() => { OnMapButtonClick?.Invoke(); });
        
        bindings.GridButton.onClick.AddListener(() => { OnGridButtonClick?.Invoke(); });
        
        bindings.BugReportButton.onClick.AddListener(() => { OnBugReportButtonClick?.Invoke(); });
        
        bindings.PanoramaButton.onClick.AddListener(() => { OnPanoramaButtonClick?.Invoke(); });        
        bindings.InfoPortalButton.onClick.AddListener(() => { OnInfoPortalButtonClick?.Invoke(); });
    }
}
}
