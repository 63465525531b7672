using System;

namespace CalAppPlatform
{
    /// <summary>
    /// Small helpers of the application.
    /// </summary>
    public static partial class AppUtility
    {
        /// <summary>
        /// Parses an enum member's name, ignoring case.
        /// </summary>
        public static bool EnumTryParse<T>(string text, out T value) where T : struct
        {
            return Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(T), value);
        }
    }
}
