/*
 * Asset type, creatable from the editor's create menu, carrying SilentBugReport values through the
 * reactive stateless base class.
 */
using UnityEngine;

namespace VelroLix.BugReports
{
    [CreateAssetMenu(fileName = nameof(SilentBugReportReactiveStatelessValue), menuName = "TMagic/Values/Reactive Stateless/" + nameof(SilentBugReportReactiveStatelessValue), order = 0)]
    public class SilentBugReportReactiveStatelessValue:ReactiveStatelessValueBase<SilentBugReport>
    {
    }
}
