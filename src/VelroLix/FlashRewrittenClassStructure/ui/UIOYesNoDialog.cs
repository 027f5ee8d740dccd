/*
 * Form that shows a single centered text label, with yes/no button labels from localization and
 * closing on OK by default.
 */
using FlashSubstitutes;

namespace VelroLix.FlashRewrittenClassStructure.ui {
	public class UIOYesNoDialog : UIOForm {

		public string Text;

		public UIOYesNoDialog() {
			_initLabelsWidth = 250;
			LabelOk = Language.instance.format("dialogs.yes");
			LabelCancel = Language.instance.format("dialogs.no");
			InitLabelsAlign = "center";
			InitCloseOnOk = true;
		}

		/// <summary>
		/// Text must be set before init, since getFields copies its current value into the label
		/// field before base.init runs; centering runs last, after the base setup.
		/// </summary>
		public override void init() {
			_fields = getFields();
			base.init();
			centerComponentsContent();
		}

		private FlashArray getFields() {
			FlashArray fields = new FlashArray();
			fields["label"] = this.Text;
			fields["labelAutoSize"] = "center";

			return fields;
		}

		public override void centerComponentsContent() {
			base.centerComponentsContent();
		}
	}
}
