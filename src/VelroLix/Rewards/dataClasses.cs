/*
 * Typed wrappers that parse the string fields of the deserialized shop XML into ints, floats and
 * bools through the ToInt32, ToFloat and ToBool extensions. Medal collects an item's art,
 * requirements and stats into nested wrappers and raises events when HasPassed, Icon or AwardTime
 * change. These events let views update one medal without rebuilding the list. ArtData and Medal
 * also carry an icon sprite and an IconUnderway flag that icon loading code sets.
 */
using System;
using System.Collections.Generic;
using VelroLix.XmlModels.Rewards.Shop;
using UnityEngine;

namespace VelroLix.Rewards
{
    public class Money
    {
        public Money(XmlModels.Rewards.Shop.Money money)
        {
            try
            {
                // Any parse failure is rethrown as an ApplicationException that carries the raw
                // string, which makes a bad server value visible.
                Real = money.Real.ToFloat();
            }
            catch (Exception)
            {
                throw new ApplicationException("Error parsing money string! value = " + money.Real);
            }
        }

        public float Real { get; private set; }
    }

    public class User
    {
        public User(XmlModels.Rewards.Shop.User user)
        {
            Level = user.Level.ToInt32();
        }

        public int Level { get; private set; }
    }

    public class Tab
    {
        public Tab(XmlModels.Rewards.Shop.Tab tab)
        {
            Id = tab.Id.ToInt32();
            Title = tab.Title;
        }

        public int Id { get; private set; }

        public string Title { get; private set; }
    }

    public class ArtData
    {
        private Sprite _icon;

        public ArtData(Art_id_data art_id_data)
        {
            Id = art_id_data.Art_id.ToInt32();
            // Price is the original art price and PriceWithDiscount the current one; they come
            // from different XML fields.
            Price = art_id_data.Art_price_org.ToInt32();
            PriceWithDiscount = art_id_data.Art_price.ToInt32();
            IcontUrl = art_id_data.Art_pic;
            Text = art_id_data.Text;
        }

        public int Id { get; private set; }

        public int PriceWithDiscount { get; private set; }

        public int Price { get; private set; }

        public string IcontUrl { get; private set; }

        public bool IconUnderway { get; internal set; }

        /// <summary>
        /// Raises OnIconLoaded on every assignment, including null or the same sprite.
        /// </summary>
        public Sprite Icon { get => _icon; set { _icon = value; OnIconLoaded?.Invoke(value); } }

        public event Action<Sprite> OnIconLoaded;

        public string Text { get; private set; }
    }

    public class Requirement
    {
        public Requirement(Req req)
        {
            Have = req.Have.ToInt32();
            Need = req.Need.ToInt32();
            Text = req.Text;
        }

        public int Have { get; private set; }

        public int Need { get; private set; }

        public string Text { get; private set; }
    }

    public class Stat
    {
        public Stat(XmlModels.Rewards.Shop.Stat stat)
        {
            Value = stat.Val.ToInt32();
            Text = stat.Text;
        }

        public int Value { get; private set; }

        public string Text { get; private set; }
    }

    public class Medal
    {
        /// <summary>
        /// Backing field for AwardTime; being public, writing it directly skips OnAwardTimeChanged.
        /// </summary>
        public int _awardTime;
        public int StartAwardTime;
        public uint StartTime;

        private bool _hasPassed;

        private Sprite _icon;

        public Medal(Item item, string iconsPath, string buyPath = null, bool isPermanent = false)
        {
            IsPermanent = isPermanent;

            IconsPath = iconsPath;

            BuyPath = buyPath;

            Title = item.Title;
            Description = item.Descr;

            if (item.Art_id_data != null)
                this.ArtData = new ArtData(item.Art_id_data);

            if (item.Reqs != null)
            {
                this.Requirements = new List<Requirement>();
                for (int rc = 0; rc < item.Reqs.Req.Count; rc++)
                {
                    var req = item.Reqs.Req[rc];
                    (this.Requirements as List<Requirement>).Add(new Requirement(req));
                }
            }

            OpenLevel = item.Open_level.ToInt32();

            if (item.Stats != null)
            {
                Stats = new List<Stat>();
                for (int sc = 0; sc < item.Stats.Stat.Count; sc++)
                {
                    var stat = item.Stats.Stat[sc];
                    (Stats as List<Stat>).Add(new Stat(stat));
                }
            }

            Id = item.Id.ToInt32();

            // During construction no handler can be attached yet, so this setter raises nothing
            // that is observed.
            HasPassed = item.Passed.ToBool();

            IconUrl = item.Img;

            AwardTime = item.Award_time.ToInt32();

            PriceWithDiscount = item.Price.ToFloat();

            BuyLevel = item.Buy_lvl.ToInt32();

            IsAchieve = item.Achieve.ToBool();

            OrderId = item.Order_id.ToInt32();

            TabId = item.Tab_id.ToInt32();

            Flags = (RewardFlags) item.Flags.ToInt32();

            Price = item.Price_org.ToInt32();

            // Uses local DateTime.Now, converted by Get1970Seconds to the moment this medal was
            // built.
            StartTime = DateTime.Now.Get1970Seconds();

            // Keeps the award time as loaded, while AwardTime can later be changed through its
            // setter.
            StartAwardTime = item.Award_time.ToInt32();            

        }

        /// <summary>
        /// Depends only on the discounted price: an item with Price 0 and Price_org 100 cannot be
        /// bought.
        /// </summary>
        public bool CanBeBought => PriceWithDiscount != 0;

        public bool IsPermanent { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public ArtData ArtData { get; private set; }

        public IReadOnlyList<Requirement> Requirements { get; private set; }

        public int OpenLevel { get; private set; }

        public IReadOnlyList<Stat> Stats { get; private set; }

        public int Id { get; private set; }

        public bool HasPassed
        {
            get => _hasPassed; set
            {
                var oldValue = _hasPassed;
                _hasPassed = value;
                if (oldValue != value)
                {
                    OnHasPassedChanged?.Invoke(value);
                }
            }
        }

        public event Action<bool> OnHasPassedChanged;

        public string IconUrl { get; private set; }

        /// <summary>
        /// Raises OnIconLoad on every assignment, even when the sprite is unchanged.
        /// </summary>
        public Sprite Icon { get => _icon; set { _icon = value; OnIconLoad?.Invoke(value); } }

        public event Action<Sprite> OnIconLoad;

        public bool IconUnderway { get; internal set; }

        public string IconsPath { get; private set; }

        public string BuyPath { get; private set; }

        public event Action<int> OnAwardTimeChanged;

        /// <summary>
        /// Notifies only when the value differs from the current one.
        /// </summary>
        public int AwardTime { get => _awardTime; set { var oldValue = _awardTime; _awardTime = value; if (oldValue != value) OnAwardTimeChanged?.Invoke(value); } }

        public float PriceWithDiscount { get; private set; }

        public int Price { get; private set; }

        public int BuyLevel { get; private set; }

        public bool IsAchieve { get; private set; }

        public int OrderId { get; private set; }

        public int TabId { get; private set; }

        public RewardFlags Flags { get; private set; }

        /// <summary>
        /// Changes the passed state without raising OnHasPassedChanged, so subscribers keep showing
        /// the old state until they read it again.
        /// </summary>
        public void SetSilentHasPassed(bool value)
        {
            this._hasPassed = value;
        }
    }
}
