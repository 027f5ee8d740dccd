/*
 * Social login providers; SocialAuthSub accepts every value except Unset.
 */
namespace Prividex.Code.Modules.Authentication.Common {
    public enum SocialTypes {
        Unset = 0,
        VKontakte = 1,
        Facebook = 2,
        MailRu = 3,
        Odnolkassniki = 4,
        Yandex = 5,
        Google = 6
    }
}
