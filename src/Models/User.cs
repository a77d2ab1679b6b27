using RestSharp;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Benutzer des Servers
    /// </summary>
    class User
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }

        /// <summary>
        /// Nur ein bestätigter Benutzer darf sich anmelden
        /// </summary>
        [JsonPropertyName("verified")]
        public bool Verified { get; set; }



        /// <summary>
        /// Retrieve the user of the stored token
        /// </summary>
        /// <returns>The user or NULL when the token is missing or no longer valid</returns>
        public static User GetCurrentUser()
        {
            // Without a token there is nothing to ask; the JWT authenticator refuses an empty one.
            if (string.IsNullOrEmpty(Settings.Token))
            {
                return null;
            }
            var client = RestClientHelper.GetAuthRestClient(Settings.Token);
            var request = new RestRequest("user");
            var response = client.ExecuteGet<User>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            return null;
        }
    }
}
