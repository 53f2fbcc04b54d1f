/*
 * Checks one raw input string against its field model and returns (valid, message), stopping at
 * the first failure. Booleans always pass, and empty input passes unless the field is required.
 * After that come the email and URL checks by input type, the numeric range check for number
 * definitions, and the length and regex checks for text definitions.
 */
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Components.Validators;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using System.Text.RegularExpressions;

namespace TELTATRO.UI.Components.Basic.Validators;

public class GenericEditFieldValidator
{
    public (bool valid, string message) IsValid(GenericEditFieldModel editField, string inputValue)
    {
        // Boolean fields pass with any input, even when they are marked required.
        if (editField.Type.IsBoolean())
        {
            return (true, null);
        }

        // Empty input is settled here, before any other check, so MinLength never applies to an
        // empty optional value.
        if (string.IsNullOrEmpty(inputValue))
        {
            if (editField.IsRequired)
            {
                return (false, $"{editField.DisplayName} is required!");
            }
            else return (true, null);
        }

        if (editField.FieldDefinition.InputType == DataInputType.Email)
        {
            // On failure the validator's own tuple, including its message, is returned unchanged.
            var validationResult = new BasicEmailValidator().IsValid(inputValue);
            if (!validationResult.IsValid)
            {
                return validationResult;
            }
        }

        if (editField.FieldDefinition.InputType == DataInputType.Url)
        {
            if (!string.IsNullOrEmpty(inputValue) && !inputValue.IsValidUri())
            {
                return (false, $"{editField.DisplayName} is not a valid url!");
            }
        }

        if (editField.FieldDefinition is NumberFieldDefinition numberFieldDefinition)
        {
            // Parses with the current culture; non-numeric text is an invalid result. Both bounds
            // are inclusive.
            if (!decimal.TryParse(inputValue, out var value))
            {
                return (false, $"{editField.DisplayName} is not a valid number!");
            }
            if (value < numberFieldDefinition.MinValue)
            {
                return (false, $"{editField.DisplayName} is less than the allowed value ({numberFieldDefinition.MinValue})!");
            }

            if (value > numberFieldDefinition.MaxValue)
            {
                return (false, $"{editField.DisplayName} is bigger than the allowed value ({numberFieldDefinition.MaxValue})!");

            }
        }

        if (editField.FieldDefinition is TextFieldDefinition textFieldDefinition)
        {
            // Length is counted in UTF-16 chars, so the bounds are compared with string.Length.
            if (inputValue.Length < textFieldDefinition.MinLength)
            {
                return (false, $"{editField.DisplayName} is shorter than the required length ({textFieldDefinition.MinLength})!");
            }

            if (inputValue.Length > textFieldDefinition.MaxLength)
            {
                return (false, $"{editField.DisplayName} is longer than the allowed length ({textFieldDefinition.MaxLength})!");

            }

            if (!string.IsNullOrEmpty(textFieldDefinition.RegexPattern))
            {
                // IsMatch accepts a match anywhere in the input unless the pattern is anchored, so
                // the pattern \d+ accepts "a1".
                if (!Regex.IsMatch(inputValue, textFieldDefinition.RegexPattern))
                {
                    return (false, textFieldDefinition.RegexValidationMessage);
                }

            }
        }

        return (true, null);
    }
}
