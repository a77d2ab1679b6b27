using RestSharp;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Werkstatt des angemeldeten Benutzers; ihre Id steht in jedem Datenpfad
    /// </summary>
    class Workshop
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }



        /// <summary>
        /// Retrieve the workshops of the signed-in user
        /// </summary>
        /// <returns>List with the user's workshops; an error gives an empty list</returns>
        public static List<Workshop> FindAll()
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops");
            var response = client.ExecuteGet<List<Workshop>>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            return new List<Workshop>();
        }
    }
}
