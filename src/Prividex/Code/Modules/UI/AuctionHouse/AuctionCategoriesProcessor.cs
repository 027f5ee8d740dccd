/*
 * Turns XML category elements into a tree of AuctionCategoryModel objects by recursion. Each
 * element's id attribute and title child become a model tagged with the current nesting level and
 * linked under the given parent. Its kind children are then processed one level deeper. Only the
 * models at the top level of the call are returned; deeper ones are reached through GetChildren.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal static class AuctionCategoriesProcessor
    {
        private const string CategoryIdAttributeName = "id";
        private const string CategoryTitleName = "title";
        private const string CategoryKindName = "kind";

        internal static List<AuctionCategoryModel> ProcessCategories(IEnumerable<XElement> categories, AuctionCategoryModel parentCategory, int nestingLevel)
        {
            var categoriesList = new List<AuctionCategoryModel>();
            foreach (var categoryElement in categories)
            {
                var model = new AuctionCategoryModel
                {
                    Id = categoryElement.Attribute(CategoryIdAttributeName)?.Value,
                    Title = categoryElement.Element(CategoryTitleName)?.Value,
                    NestingLevel = nestingLevel
                };

                // A missing id attribute aborts the whole parse, discarding every model built so
                // far.
                if (model.Id is null)
                    throw new Exception("Category id is null, sorry.");
                
                parentCategory?.AddChild(model);

                categoriesList.Add(model);

                var subCategoryElements = categoryElement.Elements(CategoryKindName);
                // The returned list is ignored here because each child has already been attached
                // to model through AddChild.
                ProcessCategories(subCategoryElements, model, nestingLevel + 1);
            }

            return categoriesList;
        }
    }
}
