/*
 * Carries the result of a medal purchase attempt to OnMedalPurchaseInfo subscribers; every
 * constructor assigns every field, as a struct constructor must.
 */
namespace VelroLix.Rewards.BuyMedalWindow
{
    public struct MedalPurchaseInfo
    {
        public bool PurchasedSuccessfully;
        public bool IsError;
        public string ErrorMessage;
        public PaymentOption PaymentOption;
        public bool IsPermanent;
        public TimeLimit TimeLimit;
        public float CrystalsBefore;
        public float CrystalsAfter;
        public float CrystalsPrice;
        public int CoinsPrice;

        /// <summary>
        /// Used on close: everything but the flag is zeroed, and the payment option is Crystals.
        /// </summary>
        public MedalPurchaseInfo(bool purchasedSuccessfully)
        {
            PurchasedSuccessfully = purchasedSuccessfully;
            IsPermanent = false;
            TimeLimit = null;
            PaymentOption = PaymentOption.Crystals;
            CrystalsBefore = 0f;
            CrystalsAfter = 0f;
            IsError = false;
            ErrorMessage = null;
            CrystalsPrice = 0f;
            CoinsPrice = 0;
        }

        /// <summary>
        /// IsError is always true here, whatever purchasedSuccessfully is.
        /// </summary>
        public MedalPurchaseInfo(bool purchasedSuccessfully, string errorMessage)
        {
            PurchasedSuccessfully = purchasedSuccessfully;
            IsError = true;
            ErrorMessage = errorMessage;
            IsPermanent = false;
            TimeLimit = null;
            PaymentOption = PaymentOption.Crystals;
            CrystalsBefore = 0f;
            CrystalsAfter = 0f;
            CrystalsPrice = 0f;
            CoinsPrice = 0;
        }

        /// <summary>
        /// The buy window passes the reply's Money as CrystalsBefore and that amount minus the
        /// chosen option's price as CrystalsAfter. IsError is always false here.
        /// </summary>
        public MedalPurchaseInfo(bool purchasedSuccessfully, PaymentOption butOption, float crystalsBefore, float crystalsAfter, float crystalsPrice, int coinsPrice, bool isPermanent, TimeLimit timeLimit)
        {
            PurchasedSuccessfully = purchasedSuccessfully;
            PaymentOption = butOption;
            CrystalsBefore = crystalsBefore;
            CrystalsAfter = crystalsAfter;
            IsPermanent = isPermanent;
            TimeLimit = timeLimit;
            CrystalsPrice = crystalsPrice;
            CoinsPrice = coinsPrice;
            IsError = false;
            ErrorMessage = null;
        }
    }
}
