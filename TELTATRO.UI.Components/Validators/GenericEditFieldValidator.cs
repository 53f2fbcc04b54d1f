using System;
using System.Text.RegularExpressions;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;

namespace TELTATRO.UI.Components.Validators
{
    /// <summary>
    /// Generic validator for an edit field (IModelField)
    /// </summary>
    public class GenericEditFieldValidator
    {
        private readonly BasicEmailValidator _emailValidator;

        /// <summary>
        /// Constructor
        /// </summary>
        public GenericEditFieldValidator()
        {
            _emailValidator = new BasicEmailValidator();
        }


        /// <summary>
        /// Determins if an input value is valid or not (e.g. for a text field: max length, min length etc.)
        /// </summary>
        /// <param name="editField">The edit field for which the value must be validated</param>
        /// <param name="inputValue">The value that needs to be validated</param>
        public (bool IsValid, string ErrorMessage) IsValid(GenericEditFieldModel editField, string inputValue)
        {
            // Booleans are accepted before the empty check, so a required boolean field never
            // reports "is required".
            if (editField.Type.IsBoolean())
                return (true, null); // Nothing to validate here!
            
            // First we check for non-numeric types
            if (string.IsNullOrEmpty(inputValue))
            {
                // Check if field is required and has a value
                if (editField.IsRequired)
                    return (false, editField.DisplayName + " is required!");

                // An empty optional value skips every later rule, including the minimum text
                // length.
                return (true, null);
            }

            // A failed email check returns the email validator's own tuple, message included,
            // unchanged.
            if (editField.FieldDefinition.InputType == DataInputType.Email) // Email validation
            {
                var emailValidation = _emailValidator.IsValid(inputValue);
                if (!emailValidation.IsValid)
                    return emailValidation;
            }

            // The inner empty check is always true here, because empty input already returned
            // above.
            if (editField.FieldDefinition.InputType == DataInputType.Url) // Url validation
                if (!string.IsNullOrEmpty(inputValue))
                    if (!inputValue.IsValidUri())
                        return (false, editField.DisplayName + " is not a valid url!");

            // Construct the specific validation rules
            // Numeric types
            if (editField.FieldDefinition is NumberFieldDefinition numberField)
            {
                // Conversion uses the current culture; non-numeric text is an invalid result.
                if (!decimal.TryParse(inputValue, out var inputNumber))
                    return (false, editField.DisplayName + " is not a valid number!");

                // The bounds are inclusive: with MinValue 1 and MaxValue 10, both 1 and 10 pass.
                if (inputNumber < numberField.MinValue)
                    return (false,
                        $"{editField.DisplayName} is less than the allowed value ({numberField.MinValue})!");

                if (inputNumber > numberField.MaxValue)
                    return (false,
                        $"{editField.DisplayName} is bigger than the allowed value ({numberField.MaxValue})!");
            }

            // Custom text fields
            if (editField.FieldDefinition is TextFieldDefinition textField)
            {
                // Lengths are counted in UTF-16 chars; with MinLength 3 and MaxLength 5, "abc" and
                // "abcde" pass and "ab" fails.
                if (inputValue.Length < textField.MinLength)
                    return (false, $"{editField.DisplayName} is shorter than the required length ({textField.MinLength})!");

                if (inputValue.Length > textField.MaxLength)
                    return (false, $"{editField.DisplayName} is longer than the allowed length ({textField.MaxLength})!");

                // The pattern is unanchored, so it only has to match somewhere within the input.
                if (!string.IsNullOrEmpty(textField.RegexPattern))
                    if (!Regex.IsMatch(inputValue, textField.RegexPattern))
                        return (false, textField.RegexValidationMessage);
            }

            return (true, null);
        }
    }
}
