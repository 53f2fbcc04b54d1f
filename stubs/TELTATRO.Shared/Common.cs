// Stand-in for the maker's TELTATRO.Common libraries (not available here): the extension methods,
// exceptions and loggers that the UI parts call, written from their callers.
using System.Globalization;
using Microsoft.Extensions.Primitives;

namespace TELTATRO.Common.OtherExtensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrEmpty(this StringValues values) => StringValues.IsNullOrEmpty(values);

        /// <summary>
        /// True for an absolute address such as "https://host/a.png" or a data URI; a bare path
        /// or base64 text is not one.
        /// </summary>
        public static bool IsValidUri(this string value) =>
            !string.IsNullOrWhiteSpace(value) && Uri.TryCreate(value, UriKind.Absolute, out var uri) && !uri.IsFile;

        public static string ToCsv(this IEnumerable<string> values) => string.Join(",", values);
    }

    public static class TypeExtensions
    {
        private static Type Plain(Type type) => Nullable.GetUnderlyingType(type) ?? type;

        public static bool IsBoolean(this Type type) => Plain(type) == typeof(bool);

        public static bool IsDateTime(this Type type) => Plain(type) == typeof(DateTime) || Plain(type) == typeof(DateTimeOffset);

        public static bool IsLocalDate(this Type type) => Plain(type) == typeof(DateOnly);

        public static bool IsNumber(this Type type) => Type.GetTypeCode(Plain(type)) is >= TypeCode.SByte and <= TypeCode.Decimal;

        /// <summary>
        /// The short name, with "?" for a nullable value type: "Int32", "Int32?".
        /// </summary>
        public static string GetDisplayName(this Type type) =>
            Nullable.GetUnderlyingType(type) is { } underlying ? underlying.Name + "?" : type.Name;

        public static object GetDefault(this Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}

namespace TELTATRO.Common.ErrorHandling.Exceptions
{
    /// <summary>
    /// An error whose message can be shown to the user as it is.
    /// </summary>
    public class SimpleFriendlyException : Exception
    {
        public string Details { get; }

        public SimpleFriendlyException(string friendlyMessage, string details = null) : base(friendlyMessage)
        {
            Details = details;
        }
    }
}

namespace TELTATRO.Common.Logging
{
    public enum LogMetaData
    {
        None
    }

    public interface IErrorLogger
    {
        void AddToErrorLog(Exception exception);
    }

    public interface IEventLogger : IErrorLogger
    {
        void AddToErrorLog(Exception exception, LogMetaData metaData);

        void AddToSystemLog(string message);
    }
}

namespace TELTATRO.Common.SimpleLogging.Console
{
    using TELTATRO.Common.Logging;

    /// <summary>
    /// Writes errors and system messages to the standard error stream.
    /// </summary>
    public class ConsoleErrorLogger : IEventLogger
    {
        public void AddToErrorLog(Exception exception) => AddToErrorLog(exception, LogMetaData.None);

        public void AddToErrorLog(Exception exception, LogMetaData metaData) =>
            System.Console.Error.WriteLine($"{DateTime.Now.ToString("s", CultureInfo.InvariantCulture)} [error] {exception}");

        public void AddToSystemLog(string message) =>
            System.Console.Error.WriteLine($"{DateTime.Now.ToString("s", CultureInfo.InvariantCulture)} [system] {message}");
    }
}
