/*
 * Converts deserialized specs XML into plain objects: an array of columns, an array of items and a
 * type string. Cols and Items stay null when the XML lacks those sections, so readers must check
 * for null. Each item parses its numeric fields and precomputes a total.
 */
using VelroLix.XmlModels.CharacterInfo.Specs;

namespace VelroLix.CharacterInfo.Specs
{
    public class SpecsModel
    {
        public readonly Col[] Cols;
        public Item[] Items;
        public readonly string Type;

        public SpecsModel(Root rawModel)
        {
            if (rawModel.Cols != null)
            {
                // Creates one Col per XML column, kept in XML order.
                Cols = new Col[rawModel.Cols.Col.Count];
                for (int i = 0; i < rawModel.Cols.Col.Count; i++)
                    Cols[i] = new Col(rawModel.Cols.Col[i]);
            }

            if (rawModel.Items != null)
            {
                // Items likewise follow the XML order, one per entry.
                Items = new Item[rawModel.Items.Item.Count];
                for (int i = 0; i < Items.Length; i++)
                    Items[i] = new Item(rawModel.Items.Item[i]);
            }

            Type = rawModel.Type;
        }
    }

    public class Item
    {
        public readonly int ChrsId;
        public readonly long Pers;
        public readonly long Equip;
        public readonly long Bonus;
        public readonly long Power;
        public readonly int Value;
        public readonly long Total;
        public readonly string Display;
        public readonly string Text;

        public Item(XmlModels.CharacterInfo.Specs.Item item)
        {
            ChrsId = item.Chrs_id.ToInt32();
            Pers = System.Convert.ToInt64(item.Pers);
            Equip = System.Convert.ToInt64(item.Equip);
            Bonus = System.Convert.ToInt64(item.Bonus);
            Power = System.Convert.ToInt64(item.Power);
            Value = item.Value.ToInt32();
            // Total is the sum of the four parts, so Pers 10, Equip 5, Bonus 2 and Power 0 give
            // 17; Value is not included.
            Total = Pers + Equip + Bonus + Power;
            Display = item.Display;
            Text = item.Text;
        }
    }
    
    public class Col
    {
        public readonly string Id;
        public readonly int Width;
        public readonly string Display;
        public readonly string Text;

        public Col(XmlModels.CharacterInfo.Specs.Col col)
        {
            Id = col.Id;
            Width = col.Width.ToInt32();
            Display = col.Display;
            Text = col.Text;
        }
    }
}
