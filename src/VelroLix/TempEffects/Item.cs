/*
 * Turns one deserialized temporary-effect record into a runtime item. Numeric fields arrive in the
 * XML model as values that are converted with ToInt32, and the images, drop price and a
 * drop-action flag are copied across.
 */
using VelroLix.XmlModels.TempEffects;

namespace VelroLix.TempEffects
{
    public class Item
    {
        public readonly int Id;
        public readonly string Title;
        public readonly string Body;
        public int Expire;
        public int Lifetime;
        public readonly string Img;
        public readonly string ImgBg;
        public readonly bool IsDropAction;
        
        public readonly string DropPrice;
        
        public readonly int ObjType;

        public Item(global::VelroLix.XmlModels.TempEffects.Item item)
        {
            Id = item.Id.ToInt32();
            Title = item.Title;
            Body = item.Body;
            Expire = item.Expire.ToInt32();
            Lifetime = item.Lifetime.ToInt32();
            Img = item.Img_unity;
            ImgBg = item.Img_back;
            // True only when both Actions and Add_actions are present and Add_actions contains
            // "drop"; a missing Actions block gives false instead of throwing.
            IsDropAction = item.Actions != null && item.Actions.Add_actions != null && item.Actions.Add_actions.Contains("drop");
            DropPrice = item.Drop_price;
            ObjType = item.Obj_type.ToInt32();
        }
    }
}
