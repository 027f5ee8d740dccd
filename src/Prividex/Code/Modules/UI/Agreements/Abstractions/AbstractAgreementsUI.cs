/*
 * Declares an abstract UI configuration whose subclasses take a list of agreement URLs plus
 * separate agree and decline callbacks.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace Prividex.Code.Modules.UI.Agreements.Abstractions
{
  public abstract class AbstractAgreementsUI : AbstractUiConfig
  {
    public abstract void ShowAgreements(List<string> urls, Action handleAgree, Action handleDecline);
  }
}
