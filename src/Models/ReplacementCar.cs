using RestSharp;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Ersatzwagen der Werkstatt, auf dem Server über seine Id angesprochen; Id 0 heißt, dass er
    /// noch nicht gespeichert ist.
    /// </summary>
    class ReplacementCar
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("registration_number")]
        public string RegistrationNumber { get; set; }

        [JsonPropertyName("calendar_color")]
        public string CalendarColor { get; set; }

        [JsonPropertyName("inactive")]
        public bool Inactive { get; set; }

        /// <summary>
        /// Wird gesetzt, wenn ein Fehler beim Speichern auftritt
        /// </summary>
        public string LastErrorMessage { get; private set; }



        /// <summary>
        /// Create and update send the same fields.
        /// </summary>
        private object RequestBody => new
        {
            name = this.Name,
            registration_number = this.RegistrationNumber,
            calendar_color = this.CalendarColor,
            inactive = this.Inactive
        };



        /// <summary>
        /// Speichert den Ersatzwagen auf dem Server (neu bei Id 0, sonst Änderung).
        /// </summary>
        /// <param name="requestBody">Optional. Daten, welche zum Speichern an den Server gesendet werden sollen. Wenn nicht gesetzt, wird RequestBody verwendet.</param>
        /// <returns>true - Persist hat geklappt/false - Es ist ein Fehler beim Persist aufgetreten.<returns>
        public bool Persist(object requestBody = null)
        {
            var client = RestClientHelper.GetRestClient();
            RestResponse<ReplacementCar> response;
            if (this.Id == 0)
            {
                var request = new RestRequest("workshops/{workshop}/replacement-cars")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddJsonBody(requestBody ?? this.RequestBody);
                response = client.ExecutePost<ReplacementCar>(request);
            }
            else
            {
                var request = new RestRequest("workshops/{workshop}/replacement-cars/{replacement-car}")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddUrlSegment("replacement-car", this.Id)
                    .AddJsonBody(requestBody ?? this.RequestBody);
                response = client.ExecutePut<ReplacementCar>(request);
            }
            if (response.IsSuccessful)
            {
                this.Id = response.Data.Id;
                return true;
            }
            this.LastErrorMessage = response.Content;
            return false;
        }



        /// <summary>
        /// Löscht den Ersatzwagen (der Server markiert ihn nur als gelöscht)
        /// </summary>
        /// <returns>true - Löschen hat geklappt/false - Es ist ein Fehler beim Löschen aufgetreten.<returns>
        public bool Remove()
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/replacement-cars/{replacement-car}")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddUrlSegment("replacement-car", this.Id);
            var response = client.ExecuteDelete(request);
            if (response.IsSuccessful)
            {
                return true;
            }
            this.LastErrorMessage = response.Content;
            return false;
        }



        /// <summary>
        /// Retrieve replacement car
        /// </summary>
        /// <param name="id">Id of replacement car</param>
        /// <returns>The replacement car from the server or NULL</returns>
        public static ReplacementCar Find(int id)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/replacement-cars/{replacement-car}")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddUrlSegment("replacement-car", id);
            var response = client.ExecuteGet<ReplacementCar>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            return null;
        }



        /// <summary>
        /// Retrieve all replacement cars that are not deleted
        /// </summary>
        /// <returns>List with all replacement cars</returns>
        public static List<ReplacementCar> FindAll()
        {
            return ReplacementCar.FindAll(new Dictionary<string, string>());
        }

        /// <summary>
        /// Retrieve replacement cars
        /// </summary>
        /// <param name="parameters">Key value encoded array for query parameters, e.g. inactive=0.</param>
        /// <returns>List with the replacement cars that match the parameters</returns>
        public static List<ReplacementCar> FindAll(Dictionary<string, string> parameters)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/replacement-cars")
                .AddUrlSegment("workshop", Settings.Workshop);
            foreach (KeyValuePair<string, string> keyValuePair in parameters)
            {
                request.AddQueryParameter(keyValuePair.Key, keyValuePair.Value);
            }
            var response = client.ExecuteGet<List<ReplacementCar>>(request);
            if (response.IsSuccessful)
            {
                // A body without a list gives an empty one too; every caller takes a list.
                return response.Data ?? new List<ReplacementCar>();
            }
            // An error gives an empty list, as in Entry.FindAll.
            return new List<ReplacementCar>();
        }



        /// <summary>
        /// The combo box of the entry window shows this text.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
