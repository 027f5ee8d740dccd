/*
 * Constant platform flags: the build reports neither touch mode nor web.
 */
namespace Prividex.Code.Common {
    public static class ApplicationConfig {
        public static bool IsTouchMode => false;
        public static bool IsWeb => false;
    }
}
