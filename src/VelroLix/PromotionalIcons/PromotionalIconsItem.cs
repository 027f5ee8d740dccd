/*
 * Turns the promo icons' deserialized classes into read-only copies. Item's constructor copies the
 * plain fields and wraps each nested part in the small Action, Art, Cost and MoneyReal classes
 * here, or in Url. A nested part absent from the source becomes null rather than an empty object,
 * so readers must check before use.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using VelroLix;

namespace VelroLix.PromotionalIcons
{
    /// <summary>
    /// Holds only the URL of the source's ActionUrl.
    /// </summary>
    public class Action
    {
        public readonly string Url;

        public Action(ZenbeRix.PromoIcons.Scripts.ActionUrl action)
        {
            Url = action.Url;
        }
    }

    public class Art
    {
        public readonly int Id;
        public readonly int Count;

        public Art(ZenbeRix.PromoIcons.Scripts.Art art)
        {
            Id = (int)art.Id;
            Count = art.Count;
        }
    }

    public class Cost
    {
        public readonly int Count;

        public Cost(ZenbeRix.PromoIcons.Scripts.Cost cost)
        {
            Count = cost.Count;
        }
    }

    /// <summary>
    /// As a struct, a default Item has every reference field null and Time and Level at 0.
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

        public Item(ZenbeRix.PromoIcons.Scripts.PromoItem item)
        {
            Title = item.Title;
            Description = item.Description;
            Imgurl = item.ImageUrl;

            // A URL element whose text is null or empty counts as no URL.
            if (item.Url != null && !String.IsNullOrEmpty(item.Url.Text))
                Url = new Url(item.Url);
            else
                Url = null;

            if (item.Action != null)
                Action = new Action(item.Action);
            else
                Action = null;

            TypeWindow = item.TypeWindow;

            Time = (int)item.Time;

            Visible = item.Visible;

            // Arts keeps the order and count of item.Arts.List: no Arts element gives null, and an
            // empty list gives an empty array.
            if (item.Arts != null)
            {
                Arts = new Art[item.Arts.List.Count];
                for (var i = 0; i < Arts.Length; i++)
                    Arts[i] = new Art(item.Arts.List[i]);
            }
            else
                Arts = null;

            Text = item.Text;

            if (item.Cost != null)
                Cost = new Cost(item.Cost);
            else
                Cost = null;

            if (item.MoneyReal != null)
                MoneyReal = new MoneyReal(item.MoneyReal);
            else
                MoneyReal = null;

            Level = item.Level;
        }
    }

    public class MoneyReal
    {
        public readonly float Count;

        public MoneyReal(ZenbeRix.PromoIcons.Scripts.MoneyReal money_real)
        {
            Count = money_real.Count.ToFloat();
        }
    }
}
