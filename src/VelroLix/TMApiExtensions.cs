/*
 * A message counts as an error unless it is null, empty or exactly "0".
 */
namespace VelroLix {
    public static class TMApiExtensions {

        public static bool IsError(this string errorMessage) {
            return !string.IsNullOrEmpty(errorMessage) && errorMessage != "0";
        }
    }
}
