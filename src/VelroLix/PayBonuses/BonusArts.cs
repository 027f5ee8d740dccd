/*
 * Converts one XML bonus into readonly fields: an Art for each XML art entry, Value parsed with
 * ToInt32, plus Name and Text copied as they are.
 */
namespace VelroLix.PayBonuses {
    public class BonusArts {
        
        public readonly Art[] Arts;
        public readonly int Value;
        public readonly string Text;
        public readonly string Name;

        public BonusArts(XmlModels.PayBonuses.Bonus bonus) {
            // When the bonus has no arts element, Arts stays null rather than becoming an empty
            // array, so readers must null-check it.
            if (bonus.Arts != null) {
                Arts = new Art[bonus.Arts.Art.Count];
                for (int i = 0; i < bonus.Arts.Art.Count; i++) {
                    Arts[i] = new Art(bonus.Arts.Art[i]);
                }
            }
            else {
                bonus.Arts = null;
            }

            Value = bonus.Value.ToInt32();
            Name = bonus.Name;
            Text = bonus.Text;
        }
    }

}
