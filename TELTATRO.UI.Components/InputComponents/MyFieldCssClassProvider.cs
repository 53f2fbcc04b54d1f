using Microsoft.AspNetCore.Components.Forms;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// Custom css provider for when validation state changes
    /// </summary>
    public class MyFieldCssClassProvider : FieldCssClassProvider
    {
        /// <summary>
        /// Gets the css classes to be applied based on the validation state
        /// </summary>
        /// <param name="editContext">The object containing the information about the state of the validation</param>
        /// <param name="fieldIdentifier">The wrapper detailing the field to be validated</param>
        public override string GetFieldCssClass(EditContext editContext, in FieldIdentifier fieldIdentifier)
        {
            // The field counts as invalid whenever it has any validation message, whether or not
            // it has been modified.
            bool hasValidationMessages = editContext.GetValidationMessages(fieldIdentifier).Any();

            // An empty string means no extra class is added for valid or untouched fields.
            return hasValidationMessages ? "is-invalid" : "";
        }
    }
}
