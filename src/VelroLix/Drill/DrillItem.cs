/*
 * Holds an Id and a Drill value taken from an XML drill item and converted with ToInt32.
 */
namespace VelroLix.Drill
{
    public class DrillItem
    {
        public readonly int Id;
        public readonly int Drill;

        public DrillItem(XmlModels.Drill.Item item)
        {
            this.Id = item.Id.ToInt32();
            this.Drill = item.Drill.ToInt32();
        }
    }
}
