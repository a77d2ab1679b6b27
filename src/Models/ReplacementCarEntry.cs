using RestSharp;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Buchung eines Ersatzwagens für einen Eintrag; Id 0 heißt, dass sie noch nicht gespeichert
    /// ist.
    /// </summary>
    class ReplacementCarEntry
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("entry_id")]
        public int EntryId { get; set; }

        [JsonPropertyName("replacement_car_id")]
        public int ReplacementCarId { get; set; }

        [JsonPropertyName("from")]
        public DateTime From { get; set; }

        [JsonPropertyName("to")]
        public DateTime To { get; set; }

        /// <summary>
        /// Der gebuchte Eintrag, vom Server in jeder Antwort mitgeliefert
        /// </summary>
        [JsonPropertyName("entry")]
        public Entry Entry { get; set; }

        /// <summary>
        /// Der gebuchte Ersatzwagen, vom Server in jeder Antwort mitgeliefert
        /// </summary>
        [JsonPropertyName("replacement_car")]
        public ReplacementCar ReplacementCar { get; set; }

        /// <summary>
        /// Wird gesetzt, wenn ein Fehler beim Speichern auftritt
        /// </summary>
        public string LastErrorMessage { get; private set; }



        /// <summary>
        /// Create and update send the same fields.
        /// </summary>
        private object RequestBody => new
        {
            entry_id = this.EntryId,
            replacement_car_id = this.ReplacementCarId,
            from = this.From,
            to = this.To
        };



        /// <summary>
        /// Speichert die Buchung auf dem Server (neu bei Id 0, sonst Änderung).
        /// </summary>
        /// <returns>true - Persist hat geklappt/false - Es ist ein Fehler beim Persist aufgetreten.<returns>
        public bool Persist()
        {
            var client = RestClientHelper.GetRestClient();
            RestResponse<ReplacementCarEntry> response;
            if (this.Id == 0)
            {
                var request = new RestRequest("workshops/{workshop}/replacement-car-entries")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddJsonBody(this.RequestBody);
                response = client.ExecutePost<ReplacementCarEntry>(request);
            }
            else
            {
                var request = new RestRequest("workshops/{workshop}/replacement-car-entries/{replacement-car-entry}")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddUrlSegment("replacement-car-entry", this.Id)
                    .AddJsonBody(this.RequestBody);
                response = client.ExecutePut<ReplacementCarEntry>(request);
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
        /// Löscht die Buchung
        /// </summary>
        /// <returns>true - Löschen hat geklappt/false - Es ist ein Fehler beim Löschen aufgetreten.<returns>
        public bool Remove()
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/replacement-car-entries/{replacement-car-entry}")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddUrlSegment("replacement-car-entry", this.Id);
            var response = client.ExecuteDelete(request);
            if (response.IsSuccessful)
            {
                return true;
            }
            this.LastErrorMessage = response.Content;
            return false;
        }



        /// <summary>
        /// Retrieve replacement car entries
        /// </summary>
        /// <param name="parameters">
        /// Key value encoded array for query parameters: entry-id, replacement-car-id,
        /// datetime-start, datetime-end.
        /// </param>
        /// <returns>List with the replacement car entries that match the parameters, ordered by From</returns>
        public static List<ReplacementCarEntry> FindAll(Dictionary<string, string> parameters)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/replacement-car-entries")
                .AddUrlSegment("workshop", Settings.Workshop);
            foreach (KeyValuePair<string, string> keyValuePair in parameters)
            {
                request.AddQueryParameter(keyValuePair.Key, keyValuePair.Value);
            }
            var response = client.ExecuteGet<List<ReplacementCarEntry>>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            // An error gives an empty list, as in Entry.FindAll.
            return new List<ReplacementCarEntry>();
        }
    }
}
