/*
 * Google web client id that SocialAuthSub inserts into its Google OAuth address.
 */
namespace Prividex.Code.Modules.Authentication.Common {
    public static class Constants {

        public const string GoogleWebClientId = "YOUR_GOOGLE_WEB_CLIENT_ID";
    }
}
