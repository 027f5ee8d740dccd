using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using VelroLix;

namespace VelroLix.PromotionalIcons
{
    /// <summary>
    /// Immutable view models built from the parsed promotional XML, converting strings to numbers
    /// once.
    /// </summary>
    public class Action
    {
        public readonly string Url;

        public Action(VelroLix.XmlModels.PromotionalIcons.Action action)
        {
            Url = action.Url;
        }
    }

    public class Art
    {
        public readonly int Id;
        public readonly int Count;

        public Art(VelroLix.XmlModels.PromotionalIcons.Art art)
        {
            Id = art.Id.ToInt32();
            Count = art.Count.ToInt32();
        }
    }

    public class Cost
    {
        public readonly int Count;

        public Cost(VelroLix.XmlModels.PromotionalIcons.Cost cost)
        {
            Count = cost.Count.ToInt32();
        }
    }

    /// <summary>
    /// Optional sub-elements become null when missing, so readers must check Url, Action, Arts,
    /// Cost and MoneyReal before use.
    /// </summary>
    public struct Item
    {
        public readonly string Title;
        public readonly string Description;
        public readonly string Imgurl;
        public readonly Url Url;
        public readonly Action Action;
        public readonly string TypeWindow;
        public readonly int Time;
        public readonly string Visible;
        public readonly Art[] Arts;
        public readonly string Text;
        public readonly Cost Cost;
        public readonly MoneyReal MoneyReal;
        public readonly int Level;

        public Item(VelroLix.XmlModels.PromotionalIcons.Item item)
        {
            Title = item.Title;
            Description = item.Description;
            Imgurl = item.Imgurl;

            // A Url element with empty text is treated as absent.
            if (item.Url != null && !String.IsNullOrEmpty(item.Url.Text))
                Url = new Url(item.Url);
            else
                Url = null;

            if (item.Action != null)
                Action = new Action(item.Action);
            else
                Action = null;

            TypeWindow = item.Type_window;

            Time = item.Time.ToInt32();

            Visible = item.Visible;

            if (item.Arts != null)
            {
                Arts = new Art[item.Arts.Art.Count];
                for (var i = 0; i < Arts.Length; i++)
                    Arts[i] = new Art(item.Arts.Art[i]);
            }
            else
                Arts = null;

            Text = item.Text;

            if (item.Cost != null)
                Cost = new Cost(item.Cost);
            else
                Cost = null;

            if (item.Money_real != null)
                MoneyReal = new MoneyReal(item.Money_real);
            else
                MoneyReal = null;

            Level = item.Level.ToInt32();
        }
    }

    public class MoneyReal
    {
        public readonly float Count;

        public MoneyReal(VelroLix.XmlModels.PromotionalIcons.Money_real money_real)
        {
            Count = money_real.Count.ToFloat();
        }
    }
}
