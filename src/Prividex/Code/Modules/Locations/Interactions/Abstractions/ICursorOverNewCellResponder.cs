/*
 * Contract for receivers told when the cursor enters another cell.
 */
namespace Prividex.Code.Modules.Locations.Interactions.Abstractions
{
  using UnityEngine;

  public interface ICursorOverNewCellResponder
  {
    /// <summary>
    /// The cell argument is nullable.
    /// </summary>
    void RespondToCursorOverNewCell(Vector2Int? globalCell);
  }
}
