/*
 * Text and icon pair for a user's rank, copied from the XML chat model, with value equality and
 * hashing over both strings.
 */
namespace VelroLix.Chat {
    using System;
    using System.Collections.Generic;

    [Serializable]
    public struct Rank {
        public string Text;
        public string Icon;

        /// <summary>
        /// The model must be non-null, since its fields are read directly.
        /// </summary>
        public Rank(VelroLix.XmlModels.Chat.Rank rank) {
            Text = rank.Text;
            Icon = rank.Icon;
        }

        public override bool Equals(object obj) {
            return obj is Rank rank &&
                   Text == rank.Text &&
                   Icon == rank.Icon;
        }

        public override int GetHashCode() {
            var hashCode = -1285012194;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Icon);
            return hashCode;
        }
    }
}
