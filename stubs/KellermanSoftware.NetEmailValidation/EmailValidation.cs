// Stand-in for Kellerman Software's e-mail validation library (not served by the registry): an
// offline syntax check only, with no DNS or SMTP look-up. It makes no licence decision: the user
// name and key handed to it are not looked at, and no key is accepted as a licence.
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace KellermanSoftware.NetEmailValidation
{
    public enum ValidationOptions
    {
        Syntax
    }

    public class EmailValidationResult
    {
        public bool IsValid { get; set; }

        public string UserMessage { get; set; }
    }

    public class EmailValidation
    {
        private static readonly Regex DomainName = new(@"^([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");

        public EmailValidation(string userName, string licenseKey)
        {
        }

        /// <summary>
        /// The checks that need no network connection.
        /// </summary>
        public List<ValidationOptions> NoConnectOptions => [ValidationOptions.Syntax];

        /// <summary>
        /// A single address with a local part and a domain name such as "example.org".
        /// </summary>
        public EmailValidationResult ValidEmail(string email, List<ValidationOptions> options)
        {
            var isValid = MailAddress.TryCreate(email, out var address)
                          && address.Address == email
                          && address.DisplayName.Length == 0
                          && DomainName.IsMatch(address.Host);
            return new EmailValidationResult
            {
                IsValid = isValid,
                UserMessage = isValid ? string.Empty : $"'{email}' is not a valid e-mail address."
            };
        }
    }
}
