/*
 * Wraps the KellermanSoftware EmailValidation class, using the option list it exposes as
 * NoConnectOptions. Each check returns that library's validity flag together with its user-facing
 * message as a tuple.
 */
using KellermanSoftware.NetEmailValidation;
using System.Collections.Generic;

namespace TELTATRO.UI.Components.Validators;

public class BasicEmailValidator
{
    private readonly EmailValidation _emailValidation;
    private readonly List<ValidationOptions> _validationOptions;

    public BasicEmailValidator()
    {
        _emailValidation = new EmailValidation("YOUR_LICENSE_USER_NAME", "YOUR_LICENSE_KEY");
        _validationOptions = _emailValidation.NoConnectOptions;
    }

    /// <summary>
    /// Each call uses the same library instance and option list that the constructor set up.
    /// </summary>
    public (bool IsValid, string UserMessage) IsValid(string email)
    {
        var result = _emailValidation.ValidEmail(email, _validationOptions);

        return (result.IsValid, result.UserMessage);
    }
}
