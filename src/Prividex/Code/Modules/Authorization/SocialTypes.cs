/*
 * Social login providers. Unset is the zero default and has no auth URLs, so Auth throws for it.
 */
namespace Prividex.Code.Modules.Authorization {
    internal enum SocialTypes {
        Unset = 0,
        VKontakte = 1,
        Facebook = 2,
        MailRu = 3,
        Odnolkassniki = 4,
        Yandex = 5,
        Google = 6,
    }
}
