/*
 * Declares a single launch operation that takes one UI context plus a list of previous contexts.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.UiContext.Abstractions
{
    public interface IUiContextLauncher
    {
       void Launch(IAbstractUiContext context, List<IAbstractUiContext> previousUiContexts);
    }
}
