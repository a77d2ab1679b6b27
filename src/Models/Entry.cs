/*
 * Holds one workshop planning entry and keeps it in step with a REST server through RestSharp,
 * with every URL placed under the workshop taken from Settings.Workshop. Instances come from Find
 * or FindAll, or are built locally. Persist creates an entry by POST while Id is zero and updates
 * it by PUT afterwards, copying the server's reply back so the assigned Id turns the next save
 * into an update. Failures give a false result plus the raw response body in LastErrorMessage,
 * while the static lookups return null or an empty list. Display properties turn status codes into
 * image resource URIs and load replacement car names on demand.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    class Entry
    {
        /// <summary>
        /// Each JsonPropertyName maps a property to the server's snake_case field, both when
        /// reading responses and when SetResponseValues copies a reply back.
        /// </summary>
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("workshop_id")]
        public string WorkshopId { get; set; }

        [JsonPropertyName("date_of_delivery")]
        public DateTime DateOfDelivery { get; set; }

        [JsonPropertyName("date_of_pickup")]
        public DateTime DateOfPickup { get; set; }
        
        [JsonPropertyName("waiting")]
        public bool Waiting { get; set; }


        [JsonPropertyName("status")]
        public int Status { get; set; }

        [JsonPropertyName("car_status")]
        public int CarStatus { get; set; }

        [JsonPropertyName("customer")]
        public string Customer { get; set; }

        [JsonPropertyName("vehicle")]
        public string Vehicle { get; set; }

        [JsonPropertyName("repair_description")]
        public string RepairDescription { get; set; }

        [JsonPropertyName("inspection")]
        public bool Inspection { get; set; }

        [JsonPropertyName("done")]
        public bool Done { get; set; }

         /// <summary>
         /// Sent by the server only; neither request body includes it. ReplacementCarNames uses it
         /// to skip the extra query when it is zero.
         /// </summary>
         [JsonPropertyName("replacement_car_entries_count")]
        public int ReplacementCarEntriesCount { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Wird gesetzt, wenn ein Fehler beim Speichern auftritt
        /// </summary>
        public string LastErrorMessage { get; private set; }



        /// <summary>
        /// Id, WorkshopId and the timestamps are left out because the server supplies them; the
        /// workshop travels in the URL instead.
        /// </summary>
        private object RequestBodyCreate => new
        {
            date_of_delivery = this.DateOfDelivery,
            date_of_pickup = this.DateOfPickup,
            waiting = this.Waiting,
            status = this.Status,
            car_status = this.CarStatus,
            customer = this.Customer,
            vehicle = this.Vehicle,
            repair_description = this.RepairDescription,
            inspection = this.Inspection,
            done = this.Done
        };

        /// <summary>
        /// Currently carries exactly the same fields as RequestBodyCreate, so changing one without
        /// the other makes create and update send different data.
        /// </summary>
        private object RequestBodyUpdate => new
        {
            date_of_delivery = this.DateOfDelivery,
            date_of_pickup = this.DateOfPickup,
            waiting = this.Waiting,
            status = this.Status,
            car_status = this.CarStatus,
            customer = this.Customer,
            vehicle = this.Vehicle,
            repair_description = this.RepairDescription,
            inspection = this.Inspection,
            done = this.Done
        };



        public string Trafficlight {
            get
            {
                // Status 0, 1 and 2 pick the red, yellow and green image; any other value falls
                // through to an empty string.
                switch (this.Status)
                {
                    case 0:
                        return "pack://application:,,,/Resources/trafficlight_red.png";
                    case 1:
                        return "pack://application:,,,/Resources/trafficlight_yellow.png";
                    case 2:
                        return "pack://application:,,,/Resources/trafficlight_green.png";
                }
                return "";
            }
        }



        public string CarTrafficlight
        {
            get
            {
                // Only CarStatus 0 (empty light) and 1 (blue light) have images; every other value
                // yields an empty string.
                switch (this.CarStatus)
                {
                    case 0:
                        return "pack://application:,,,/Resources/trafficlight_empty.png";
                    case 1:
                        return "pack://application:,,,/Resources/trafficlight_blue.png";
                }
                return "";
            }
        }



        /// <summary>
        /// Cache for ReplacementCarNames; null means not yet computed, while an empty string is a
        /// valid computed result.
        /// </summary>
        private string _ReplacementCarNames;

        /// <summary>
        /// String with registered ReplacementCar names
        /// </summary> 
        public string ReplacementCarNames
        {
            get {
                // The names are built on the first read only. After that the stored text is reused
                // for this instance, and SetResponseValues does not clear it.
                if(this._ReplacementCarNames == null)
                {
                    string text = "";

                    // Avoids a server round trip when the entry has no replacement cars; the
                    // result then stays an empty string.
                    if (this.ReplacementCarEntriesCount > 0)
                    {
                        // Fetches the replacement car entries filtered by this entry's Id through
                        // the "entry-id" query parameter.
                        foreach (ReplacementCarEntry replacementCarEntry in ReplacementCarEntry.FindAll(new Dictionary<string, string>() { { "entry-id", this.Id.ToString() } }))
                        {
                            // Joins names with a comma separator: with cars named A and B, text
                            // goes "" → "A" → "A, B".
                            if (text != "") {
                                text = text + ", ";
                            }
                            text = text +  replacementCarEntry.ReplacementCar.Name;
                        }
                    }
                    this._ReplacementCarNames = text;
                }
                return this._ReplacementCarNames;
            }
        }



        /// <summary>
        /// Text mit dem spätersten Rückgabe Datum (Oder "Wartet")
        /// </summary> 
        public string DateOfPickupText {
            get
            {
                // A waiting customer shows "Wartet" whatever DateOfPickup holds.
                if (this.Waiting == true)
                {
                    return "Wartet";
                }
                // Two-digit day, month and year, then 24-hour hours and minutes.
                return this.DateOfPickup.ToString("dd.MM.yy HH:mm");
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
        private void SetResponseValues(Entry responseData)
        {
            // Every server field overwrites the local one, including Id, which is what makes a
            // later Persist call choose PUT.
            this.Id = responseData.Id;
            this.WorkshopId = responseData.WorkshopId;
            this.DateOfDelivery = responseData.DateOfDelivery;
            this.DateOfPickup = responseData.DateOfPickup;
            this.Waiting = responseData.Waiting;
            this.Status = responseData.Status;
            this.CarStatus = responseData.CarStatus;
            this.Customer = responseData.Customer;
            this.Vehicle = responseData.Vehicle;
            this.RepairDescription = responseData.RepairDescription;
            this.Inspection = responseData.Inspection;
            this.Done = responseData.Done;
            this.ReplacementCarEntriesCount = responseData.ReplacementCarEntriesCount;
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
            // Id zero marks an entry the server has not assigned yet, so it is created. Any other
            // Id is treated as existing and updated.
            if (this.Id == 0)
            {
                var request = new RestRequest("workshops/{workshop}/entries")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddJsonBody(requestBody ?? this.RequestBodyCreate);

                var response = client.ExecutePost<Entry>(request);
                if (response.IsSuccessful)
                {
                    this.SetResponseValues(response.Data);
                    return true;
                }
                else
                {
                    // On failure the object's data is left untouched and the raw response body is
                    // kept. LastErrorMessage is not cleared on later successes, so it is only
                    // meaningful right after a false result.
                    this.LastErrorMessage = response.Content;
                }
            }
            else
            {
                var request = new RestRequest("workshops/{workshop}/entries/{entry}")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddUrlSegment("entry", this.Id)
                    .AddJsonBody(requestBody ?? this.RequestBodyUpdate);

                var response = client.ExecutePut<Entry>(request);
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
            return false;
        }



        /// <summary>
        /// Löscht den Eintrag
        /// </summary>
        /// <returns>true - Löschen hat geklappt/false - Es ist ein Fehler beim Löschen aufgetreten.<returns>
        public bool Remove()
        {
            // An unsaved entry (Id zero) returns false without a request and without setting
            // LastErrorMessage.
            if (this.Id != 0)
            {
                var client = RestClientHelper.GetRestClient();
                var request = new RestRequest("workshops/{workshop}/entries/{entry}")
                    .AddUrlSegment("workshop", Settings.Workshop)
                    .AddUrlSegment("entry", this.Id);
                var response = client.ExecuteDelete(request);
                if (response.IsSuccessful)
                {
                    // A successful delete leaves Id and all other fields as they were, so a later
                    // Persist would send a PUT for the deleted Id.
                    return true;
                }
                else
                {
                    this.LastErrorMessage = response.Content;
                }
            }
            return false;
        }



        /// <summary>
        ///  Retrieve Entry 
        /// </summary>
        /// <param name="id">Id of entry</param> 
        /// <returns>The entry data from the server or NULL</returns> 
        public static Entry Find(int id)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/entries/{entry}")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddUrlSegment("entry", id);
            var response = client.ExecuteGet<Entry>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            // Any unsuccessful response, whether not found or a server error, becomes null, so
            // callers cannot tell the two apart.
            return null;
        }



        /// <summary>
        /// Retrieve array of entry objects 
        /// </summary> 
        /// <returns>List with all entries</returns>
        public static List<Entry> FindAll()
        {
            // An empty dictionary adds no query parameters, so the request is unfiltered.
            return Entry.FindAll(new Dictionary<string, string>());
        }

        /// <summary>
        /// Retrieve array of entry objects 
        /// </summary> 
        /// <param name="parameters">
        /// Such parameter 
        /// Key value encoded array for query parameters.
        /// </param> 
        /// <returns>List with all entries that match the search parameters</returns> 
        public static List<Entry> FindAll(Dictionary<string, string> parameters)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/entries")
                .AddUrlSegment("workshop", Settings.Workshop);
            foreach(KeyValuePair<string, string> keyValuePair in parameters)
            {
                // Each pair becomes one query string parameter. Dictionary keys are unique, so a
                // parameter cannot repeat.
                request.AddQueryParameter(keyValuePair.Key, keyValuePair.Value);
            }
            var response = client.ExecuteGet<List<Entry>>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            // A failed request yields an empty list, which looks the same to callers as a search
            // with no matches.
            return new List<Entry>();          
        }



    }
}
