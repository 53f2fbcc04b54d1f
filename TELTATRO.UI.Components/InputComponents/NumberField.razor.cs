using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TELTATRO.UI.Core.Model;
using TELTATRO.Common.OtherExtensions;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// Input control for entering a value with grouping or decimal places as needed
    /// </summary>
    public class NumberField : InputFieldBase<object>
    {
        /// <summary>
        /// The data input type
        /// </summary>
        [Parameter]
        public DataInputType HtmlInputType { get; set; }

        /// <summary>
        /// Minimum value allowed
        /// </summary>
        [Parameter]
        public decimal? Min { get; set; }

        /// <summary>
        /// Maximum value allowed
        /// </summary>
        [Parameter]
        public decimal? Max { get; set; }

        /// <summary>
        /// Step value in increment or decrement pegged to mouse or keyboard clicks
        /// </summary>
        [Parameter]
        public decimal? Step { get; set; }

        /// <summary>
        /// Render the main content that will be sent to the browser
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            // The enum name is lowered to form the HTML type, so a value named Number is rendered
            // as "number".
            builder.AddAttribute(1, "type", HtmlInputType.ToString().ToLower());
            builder.AddAttribute(2, "id", ID);
            builder.AddAttribute(3, "class", GetInputCssClass());
            // The browser receives the value as a string, so Min, Max and Step are only enforced
            // by the browser itself.
            builder.AddAttribute(4, "value", CurrentValueAsString);

            if (Min.HasValue)
            {
                // Each optional attribute keeps its own fixed sequence number, so leaving one out
                // does not shift the render-tree positions of the others.
                builder.AddAttribute(5, "min", Min);
            }

            if (Max.HasValue)
            {
                builder.AddAttribute(6, "max", Max);
            }

            if (Step.HasValue)
            {
                builder.AddAttribute(7, "step", Step);
            }

            // The change event fires when the input is committed or loses focus, not on each
            // keystroke.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChanged));
            builder.CloseElement();
        }

        /// <summary>
        /// Tries to convert the string value received from the browser and assign it to the <paramref name="result" />
        /// </summary>
        /// <param name="value">The value to be converted to target datatype</param>
        /// <param name="result">The result of the converted value</param>
        /// <returns>True if successfully converted</returns>
        protected override bool TryParseValueFromString(string? value, out object? result)
        {
            // The browser text is stored as the raw string, so a numeric field holds strings such
            // as "12.5" and not decimals.
            result = value;

            return true;
        }
    }
}

namespace TELTATRO.UI.Components.Extensions
{
    /// <summary>
    /// These helpers convert strings into other types and report a failure as false or null rather
    /// than throwing.
    /// </summary>
    public static class GenericValueConverter
    {
        public static bool TryParse<T>(this string input, out T? result)
        {
            var success = false;
            result = default;
            // GetConverter returns a converter for any type, so a type with no conversion from
            // string fails inside the try block instead.
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            if (converter != null)
            {
                try
                {
                    // Any exception raised by the converter is swallowed, leaving the result as
                    // default and the return value as false.
                    result = (T)converter.ConvertFromString(input)!;
                    success = true;
                }
                catch
                {
                    // ignored
                }
            }

            return success;
        }

        /// <summary>
        /// It returns null on failure, which callers cannot tell apart from a successful conversion
        /// to null.
        /// </summary>
        public static object? ParseIntoType(this string input, Type targetType)
        {
            var success = false;
            // The default for the target type is prepared first, but it is only returned when
            // conversion succeeds.
            object result = TypeExtensions.GetDefault(targetType)!;
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(targetType);
            if (converter != null)
            {
                try
                {
                    if (targetType == typeof(double))
                    {
                        // Only double input is cleaned beforehand, so "1 200.5" becomes "1200.5",
                        // while other numeric types receive the raw text.
                        input = input.OnlyNumeric();
                    }

                    result = converter.ConvertFromString(input)!;
                    success = true;
                }
                catch
                {
                    // ignored
                }
            }

            return (success) ? result : null;
        }

        /// <summary>
        /// Removes every character that cannot be part of a number
        /// </summary>
        /// <param name="strIn">The value to be cleaned</param>
        /// <returns>The cleaned value, or an empty string if the cleaning took too long</returns>
        public static string OnlyNumeric(this string strIn)
        {
            try
            {
                // Letters, digits, underscores, dots, commas and minus signs are kept, so commas
                // used for grouping survive and are left to the converter. The timeout caps the
                // time taken on very long input.
                return System.Text.RegularExpressions.Regex.Replace(strIn, @"[^\w\.,-]", "",
                    System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1.5));
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                // On a timeout an empty string is returned, which makes the following conversion
                // fail.
                return string.Empty;
            }
        }
    }

    public static class StringExtensions
    {
        public static string ToSafeJavascript(this string input)
        {
            // Every non-word character becomes an underscore, so "My Field-1" becomes
            // "my_field_1".
            return System.Text.RegularExpressions.Regex.Replace(input, @"[^\w\d]", "_")
                .ToLower();
        }

        /// <summary>
        /// Checks whether the input string is a valid DateTime
        /// </summary>
        /// <param name="input">The value to be tested</param>
        /// <returns>True if valid, otherwise false</returns>
        public static bool IsValidDateTime(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            return DateTime.TryParse(input, out var _);
        }

        /// <summary>
        /// Checks whether the input string is a valid email
        /// </summary>
        /// <param name="input">The value to be tested</param>
        /// <returns>True if valid, otherwise false</returns>
        public static bool IsValidEmail(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            return System.Net.Mail.MailAddress.TryCreate(input, out var _);
        }

        /// <summary>
        /// Checks whether the value is a valid Base 64 encoded string
        /// </summary>
        /// <param name="input">The value to be tested</param>
        /// <returns>True if valid, otherwise false</returns>
        public static bool IsBase64String(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // A buffer as long as the input is always big enough, because decoded base64 is
            // shorter than its text.
            var buffer = new Span<byte>(new byte[input.Length]);
            return Convert.TryFromBase64String(input, buffer, out _);
        }

        /// <summary>
        /// Checks whether a string contains any in any of the given values
        /// </summary>
        /// <param name="inputString">The string to be checked</param>
        /// <param name="stringComparison">The comparison rules to be used if strings are to be lower or upper</param>
        /// <param name="values">The possible values</param>
        /// <returns>True if the any matches, otherwise false</returns>
        public static bool ContainsAny(this string inputString, StringComparison stringComparison, params string[] values)
        {
            // An empty values array returns false. An empty string among the values matches any
            // input.
            foreach(string testValue in values)
            {
                if(inputString.Contains(testValue, stringComparison))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// It keeps the digits and the first separator and cuts the fraction after a fixed number
        /// of digits, rounding nothing.
        /// </summary>
        public static decimal ToCleanDecimal(this string input, char decimalSeparator, int decimalPlaces = 2)
        {
            var hasDecimal = false;
            var decimalDigitCount = 0;
            var results = new List<char>();
            foreach (char thisChar in input)
            {
                if (char.IsDigit(thisChar))
                {
                    if (!hasDecimal)
                    {
                        results.Add(thisChar);
                    }
                    else
                    {
                        // The separator itself counts toward decimalDigitCount, so with 2 decimal
                        // places "1.23456" keeps "1.23".
                        if (decimalDigitCount <= decimalPlaces)
                        {
                            results.Add(thisChar);
                            decimalDigitCount++;
                        }
                        else
                        {
                            // Scanning stops at the first surplus fractional digit, so any later
                            // characters are ignored.
                            break;
                        }
                    }
                }
                else
                {
                    // Signs and any other non-digit characters are dropped, so "-5" gives 5.
                    if (thisChar == decimalSeparator && !hasDecimal)
                    {
                        results.Add(thisChar);
                        hasDecimal = true;
                        decimalDigitCount++;
                    }
                    // This is done so that only 1 decimal separator is allowed
                }
            }

            // Input with no digits and no separator gives 0.
            if(results.Count == 0) return 0.0m;

            // The given separator is the decimal mark of the parse, whatever the current culture.
            // A lone separator such as "." throws.
            decimal result = Decimal.Parse(new string(results.ToArray()), new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = decimalSeparator.ToString() });
            return result;
        }
    }
}
