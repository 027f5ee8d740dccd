/*
 * Shows a clan's name and description fetched from the server. ShowClanInfo stores the clan id and
 * loads it, and UpdateClanInfo reloads that same stored id. Each load holds the global preloader
 * until the answer or the failure arrives.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Clans
{
  /// <summary>
  /// The clan's info tab: its name and description, loaded from claninfo.php for the clan shown.
  /// </summary>
  internal class ClanInfoContent : MonoBehaviour
  {
    [SerializeField] private AbstractConvergence convergence;
    [SerializeField] private TextMeshProUGUI titleField;
    [SerializeField] private TextMeshProUGUI descriptionField;

    /// <summary>
    /// Kept so that UpdateClanInfo can reload without being given the id again.
    /// </summary>
    private string clanId;

    internal void ShowClanInfo(string clanId)
    {
      this.clanId = clanId;
      UpdateClanInfo();
    }

    /// <summary>
    /// Reloads the clan shown, e.g. after a roster change.
    /// </summary>
    internal void UpdateClanInfo()
    {
      // Looked up before the request starts, so both callbacks reuse these same instances.
      var preloader = convergence.Ask<IGlobalPreloader>();
      var messageDisplay = convergence.Ask<IMessageDisplay>();
      preloader.LoadBegin();
      var url = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "claninfo.php";
      var formData = new Dictionary<string, string>
      {
        {
          "id", clanId
        }
      };
      convergence.Ask<IXmlLoader>().FetchAsync(url, formData, (XDocument xDocument) =>
      {
        // The preloader ends before the destroyed-object check, so it is released even if this
        // view is gone by the time the answer arrives.
        preloader.LoadEnd();
        // Unity's object check: it stops the handler from writing into text fields of a destroyed
        // view.
        if (!this)
        {
          return;
        }
        var root = xDocument.Root;
        var error = root?.Attribute("error")?.Value;
        // A missing error attribute counts as success here; only a present value other than "0" is
        // shown.
        if (error != null && error != "0")
        {
          messageDisplay.ShowMessage(error);
          return;
        }
        // An absent name or desc element sets the field's text to null.
        titleField.text = root?.Element("name")?.Value;
        descriptionField.text = root?.Element("desc")?.Value;
      }, _ =>
      {
        preloader.LoadEnd();
        messageDisplay.ShowConnectionErrorMessage();
      });
    }
  }
}
