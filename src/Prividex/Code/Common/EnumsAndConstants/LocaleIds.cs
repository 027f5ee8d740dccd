/*
 * Two-letter language codes for Russian and English, as string constants.
 */
namespace Prividex.Code.Common.EnumsAndConstants
{
    public static class LocaleIds
    {
        public const string Russian = "ru";

        public const string English = "en";
    }
}
