/*
 * One stat line: title, value and improvement value as strings, a long AbilityId, and an int list
 * for improvement pictures.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemStatData
    {
        string Title { get; }
        string Value { get; }
        long AbilityId { get; }
        string ImprovementValue { get; }
        List<int> ImprovementPicturesListing { get; }
    }
}
