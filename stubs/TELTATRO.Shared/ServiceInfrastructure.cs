// Stand-in for the maker's TELTATRO.ServiceInfrastructure library (not available here): the error
// body its services answer with, the exceptions built from it, and the service configuration.
namespace TELTATRO.ServiceInfrastructure.ErrorHandling
{
    public class ServiceErrorResponse
    {
        public string FriendlyMessage { get; set; }

        public string DebugMessage { get; set; }

        public string Trace { get; set; }

        public string Source { get; set; }

        public DateTime Timestamp { get; set; }
    }
}

namespace TELTATRO.ServiceInfrastructure.ErrorHandling.Exceptions
{
    using TELTATRO.ServiceInfrastructure.ErrorHandling;

    public class GeneralServiceException : Exception
    {
        public ServiceErrorResponse ServiceErrorResponse { get; }

        public GeneralServiceException(ServiceErrorResponse serviceErrorResponse) : base(serviceErrorResponse?.FriendlyMessage)
        {
            ServiceErrorResponse = serviceErrorResponse;
        }
    }

    public class NotFoundServiceException : Exception
    {
        public NotFoundServiceException(string url) : base($"Nothing was found at {url}")
        {
        }
    }
}

namespace TELTATRO.ServiceInfrastructure.Configuration
{
    public interface IServiceConfiguration
    {
        bool DebugMode { get; }
    }

    /// <summary>
    /// Bound from the "ServiceConfiguration" section.
    /// </summary>
    public class ServiceConfiguration : IServiceConfiguration
    {
        public const string SectionName = "ServiceConfiguration";

        public bool DebugMode { get; set; }
    }
}
