/*
 * Text and icon pair describing a user's priest status, copied from the XML chat model; a null
 * model gives null fields. Equality and hashing compare both strings by value.
 */
namespace VelroLix.Chat {
    using System;
    using System.Collections.Generic;

    [Serializable]
    public struct Priest {
        public string Text;
        public string Icon;

        public Priest(VelroLix.XmlModels.Chat.Priest priest) {
            if(priest != null) {
                this.Text = priest.Text;
                this.Icon = priest.Icon;
            } else {
                this.Text = null;
                this.Icon = null;
            }
        }

        public override bool Equals(object obj) {
            return obj is Priest priest &&
                   Text == priest.Text &&
                   Icon == priest.Icon;
        }

        /// <summary>
        /// Hash combines Text and Icon in the order Equals checks them; null strings hash through
        /// the default comparer without throwing.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = -1285012194;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Icon);
            return hashCode;
        }
    }
}
