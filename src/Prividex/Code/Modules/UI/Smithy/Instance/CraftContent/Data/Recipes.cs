/*
 * Wraps the recipes element so that each repeated recipe child deserializes into one RecipeData in
 * RecipesList, in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "recipes")]
    public class Recipes {
        [XmlElement(ElementName = "recipe")]
        public List<RecipeData> RecipesList {
            get;
            set;
        }
    }
}
