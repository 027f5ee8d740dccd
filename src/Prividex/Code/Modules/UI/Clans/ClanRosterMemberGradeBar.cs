/*
 * Shows one grade heading in the clan roster and exposes the container that member rows are placed
 * under. Run takes the label from the grade element's text and GradeId from its "id" attribute;
 * both become null when the element is null.
 */
using System.Xml.Linq;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Clans
{
  internal class ClanRosterMemberGradeBar : MonoBehaviour
  {
    [SerializeField] private TextMeshProUGUI labelField;
    [SerializeField] private Transform memberBarsContainer;

    internal Transform MemberBarsContainer => memberBarsContainer;
    internal string GradeId { get; private set; }

    internal void Run(XElement data)
    {
      labelField.text = data?.Value;
      GradeId = data?.Attribute("id")?.Value;
    }

    internal void SetActive(bool value)
    {
      gameObject.SetActive(value);
    }
  }
}
