/*
 * Minimal item record taken by IItemModel.PopulateFromPrimaryData; ArticuleId is an int here but a
 * long on IItemModel and IFullItemData.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IPrimaryItemData
    {
		long Id { get; }
		string Title { get; }
		string Color { get; }
		int ArticuleId { get; }
		int Amount { get; }
		long Expire { get; }
		DateTime BornTime { get; }
    }
}
