/*
 * Builds RestSharp clients from Settings. GetRestClient targets the versioned API address with a
 * JWT from Settings.Token. The GetAuthRestClient overloads target the unversioned base address,
 * either without an authenticator or with a token the caller passes. Settings are read on every
 * call, so a changed token applies to the next client built.
 */
using RestSharp.Authenticators;
using RestSharp;

namespace Werkstattplaner.Utilities
{
    static class RestClientHelper
    {
        public static RestClient GetRestClient()
        {
            var options = new RestClientOptions(Settings.APIBaseURLWithVersion)
            {
                Authenticator = new JwtAuthenticator(Settings.Token)
            };
            var client = new RestClient(options);

            return client;
        }

        public static RestClient GetAuthRestClient()
        {
            var client = new RestClient(Settings.APIBaseURL);

            return client;
        }

        public static RestClient GetAuthRestClient(string token)
        {
            var options = new RestClientOptions(Settings.APIBaseURL)
            {
                Authenticator = new JwtAuthenticator(token)
            };
            var client = new RestClient(options);

            return client;
        }
    }
}
