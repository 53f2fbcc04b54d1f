// Stand-in for the maker's sign-in library TELTATRO.WebInfrastructure.Auth (not rebuilt here): there
// is no sign-in service, so no user is ever signed in and no access token is handed out.
namespace TELTATRO.WebInfrastructure.Auth
{
    public interface IAccessTokenProvider
    {
        Task<string> GetTokenAsync();
    }

    public class NoSignInAccessTokenProvider : IAccessTokenProvider
    {
        public Task<string> GetTokenAsync() => Task.FromResult<string>(null);
    }
}
