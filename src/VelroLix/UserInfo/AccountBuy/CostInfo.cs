/*
 * Parses a deserialized Cost into typed read-only values: ids become integers, Val and the art
 * price become floats, and the text fields are copied as they are. Text and Val are the duration
 * and price shown in the dialog and the cost rows.
 */
using VelroLix.XmlModels.CharacterInfo.UserInfo.AccountBuy;

namespace VelroLix.UserInfo.AccountBuy
{
    public class CostInfo
    {
        public readonly int Id;
        public readonly float Val;
        public readonly int ArtId;
        public readonly float ArtPrice;
        public readonly string ArtPic;
        public readonly string ArtName;
        public readonly string Text;

        public CostInfo(Cost cost)
        {
            Id = cost.Id.ToInt32();
            Val = cost.Val.ToFloat();
            ArtId = cost.Art_id.ToInt32();
            ArtPrice = cost.Art_price.ToFloat();
            ArtPic = cost.Art_pic;
            ArtName = cost.Art_name;
            Text = cost.Text;
        }
    }
}
