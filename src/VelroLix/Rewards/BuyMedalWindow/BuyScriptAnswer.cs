/*
 * Wraps a buy reply: only an error that is non-empty and not "0" after trimming counts, and
 * Money_real is parsed into Money.
 */
namespace VelroLix.Rewards.BuyMedalWindow
{
    public class BuyScriptAnswer
    {
        public BuyScriptAnswer(XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer.Root root)
        {
            IsError = !string.IsNullOrEmpty(root.Error) && root.Error.Trim() != "0";
            Money = StringExtensions.ToFloat(root.Money_real);
            ErrorMessage = IsError ? root.Error : null;
        }

        public bool IsError { get; private set; }

        public float Money { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
