using RestSharp;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Notiz am Tagesbeginn (Infos für die Mitarbeiter)
    /// </summary>
    class DayText
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("workshop_id")]
        public string WorkshopId { get; set; }

        [JsonPropertyName("date")]
        public DateTime Date { get; set; }

        [JsonPropertyName("text")]
        public string Text { get; set; }

        [JsonPropertyName("color")]
        public string Color { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Wird gesetzt, wenn ein Fehler beim Speichern auftritt
        /// </summary>
        public string LastErrorMessage { get; private set; }



        /// <summary>
        /// Only a create request sends the date; an update leaves it out because the URL already
        /// names the day, so a changed Date is never moved on the server by an update.
        /// </summary>
        private object RequestBodyCreate => new
        {
            date = DateFormated,
            text = this.Text,
            color = this.Color
        };

        private object RequestBodyUpdate => new
        {
            text = this.Text,
            color = this.Color
        };



        /// <summary>
        /// Date part only, as "yyyy-MM-dd" (e.g. 5 March 2024 14:30 becomes "2024-03-05"); this
        /// string is the route key for lookup, update and delete, so the time of day is dropped.
        /// </summary>
        public string DateFormated
        {
            get
            {
                return this.Date.ToString("yyyy-MM-dd");
            }
        }



        /// <summary>
        /// Aktualisiert die Eigenschaften des Aufrufenden Objektes mit 
        /// den Eigenschaften des Rückgabeobjektes aus der Persist-Antwort 
        /// vom Server.
        /// </summary>
        /// <param name="responseData"> 
        /// Werte, die vom Server zurückgegeben wurden
        /// </param>
        private void SetResponseValues(DayText responseData)
        {
            // Overwrites every field with the server's copy, so server-set values such as Id,
            // WorkshopId and the timestamps replace anything set locally.
            this.Id = responseData.Id;
            this.WorkshopId = responseData.WorkshopId;
            this.Date = responseData.Date;
            this.Text = responseData.Text;
            this.Color = responseData.Color;
            this.CreatedAt = responseData.CreatedAt;
            this.UpdatedAt = responseData.UpdatedAt;
        }



        /// <summary>
        /// Speichert das Objekt auf dem Entry durch den diese Instanz
        /// repräsentiert wird.
        /// </summary>
        /// <param name="requestBody">Optional. Daten, welche zum Speichern an den Server gesendet werden sollen. Wenn nicht gesetzt, wird die standart RequestBodyCreate/RequestBodyUpdate verwendet.</param>
        /// <returns>true - Persist hat geklappt/false - Es ist ein Fehler beim Persist aufgetreten.<returns>
        public bool Persist(object requestBody = null)
        {
            var client = RestClientHelper.GetRestClient();
            // A fresh object with Id 0 may describe a day that already has a note; looking it up
            // by date first turns a would-be duplicate POST into a PUT on the existing note.
            if (this.Id == 0)
            {
                var request = new RestRequest("workshops/{workshop}/day-texts/{day-text}")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddUrlSegment("day-text", this.DateFormated);

                var response = client.ExecuteGet<DayText>(request);
                // A failed lookup is not reported here; it just leaves Id at 0 so the create path
                // below runs.
                if (response.IsSuccessful)
                {
                    this.Id = response.Data.Id;
                }
            }
            // Checked again because the lookup above may have filled in the Id.
            if (this.Id == 0)
            {
                var request = new RestRequest("workshops/{workshop}/day-texts")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddJsonBody(requestBody ?? this.RequestBodyCreate);

                var response = client.ExecutePost<DayText>(request);
                if (response.IsSuccessful)
                {
                    this.SetResponseValues(response.Data);
                    return true;
                }
                else
                {
                    // On failure the raw response body is kept for display; local field values
                    // stay as the caller set them.
                    this.LastErrorMessage = response.Content;
                }
            }
            else
            {
                // The update is addressed by date, not by Id, so the Id only decides between POST
                // and PUT.
                var request = new RestRequest("workshops/{workshop}/day-texts/{day-text}")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddUrlSegment("day-text", this.DateFormated)
                    .AddJsonBody(requestBody ?? this.RequestBodyUpdate);

                var response = client.ExecutePut<DayText>(request);
                if (response.IsSuccessful)
                {
                    this.SetResponseValues(response.Data);
                    return true;
                }
                else
                {
                    this.LastErrorMessage = response.Content;
                }
            }
            // Reached only when the POST or the PUT failed.
            return false;
        }



        /// <summary>
        /// Löscht den Eintrag
        /// </summary>
        /// <returns>true - Löschen hat geklappt/false - Es ist ein Fehler beim Löschen aufgetreten.<returns>
        public bool Remove()
        {
            RestClient client = RestClientHelper.GetRestClient();
            RestRequest request = new RestRequest("workshops/{workshop}/day-texts/{day-text}")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddUrlSegment("day-text", this.DateFormated);
            var response = client.ExecuteDelete(request);
            if (response.IsSuccessful)
            {
                return true;
            }
            else
            {
                this.LastErrorMessage = response.Content;
            }
            return false;
        }



        /// <summary>
        ///  Retrieve Day Text
        /// </summary>
        /// <param name="date">Date of entry</param> 
        /// <returns>The entry data from the server or NULL</returns> 
        public static DayText Find(DateTime date)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/day-texts/{day-text}")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddUrlSegment("day-text", date.ToString("yyyy-MM-dd"));
            var response = client.ExecuteGet<DayText>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            return null;
        }



        /// <summary>
        /// Retrieve array of entry objects 
        /// </summary> 
        /// <returns>List with all entries</returns>
        public static List<DayText> FindAll()
        {
            // No query parameters means the server's unfiltered list for this workshop.
            return DayText.FindAll(new Dictionary<string, string>());
        }

        /// <summary>
        /// Retrieve array of entry objects 
        /// </summary> 
        /// <param name="parameters">
        /// Such parameter 
        /// Key value encoded array for query parameters.
        /// </param> 
        /// <returns>List with all entries that match the search parameters</returns> 
        public static List<DayText> FindAll(Dictionary<string, string> parameters)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/day-texts")
                .AddUrlSegment("workshop", Settings.Workshop);
            // Each pair is sent as a query parameter exactly as given; keys must match the names
            // the server expects.
            foreach (KeyValuePair<string, string> keyValuePair in parameters)
            {
                request.AddQueryParameter(keyValuePair.Key, keyValuePair.Value);
            }
            var response = client.ExecuteGet<List<DayText>>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            // An error gives an empty list, which looks the same as a day range without notes.
            return new List<DayText>();
        }





    }
}
