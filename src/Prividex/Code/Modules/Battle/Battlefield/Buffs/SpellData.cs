/*
 * Reads one spell's articule id, icon name, title and body text from an XML element.
 */
using Prividex.Code.Common.Utils;
using System;
using System.Xml.Linq;

namespace Prividex.Code.Modules.Battle.Battlefield.Buffs
{
    internal class SpellData
    {
        internal string Description { get; }
        internal string Title { get; }
        internal string ImageName { get; }
        internal int ArticuleId { get; }

        internal SpellData(XElement rawSpellData)
        {
            MyAssert.IsNotNull(rawSpellData, "SpellData, SpellData, rawSpellData");

            // A missing art_id gives 0, and a value that is not an integer makes Convert.ToInt32
            // throw. A missing icon, title or body gives null.
            ArticuleId = Convert.ToInt32(rawSpellData.Attribute("art_id")?.Value ?? "0");
            ImageName = rawSpellData.Attribute("icon")?.Value;
            Title = rawSpellData.Element("title")?.Value;
            Description = rawSpellData.Element("body")?.Value;
        }
    }
}
