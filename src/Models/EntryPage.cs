using RestSharp;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Eine Seite der Einträge mit der Nummer der letzten Seite
    /// </summary>
    class EntryPage
    {
        [JsonPropertyName("last_page")]
        public int LastPage { get; set; }

        [JsonPropertyName("data")]
        public List<Entry> Data { get; set; }



        /// <summary>
        /// Retrieve one page of entries
        /// </summary>
        /// <param name="page">Number of the page, from 1</param>
        /// <param name="pageSize">Entries per page</param>
        /// <param name="options">Key value encoded array for query parameters (search, sort, order)</param>
        /// <returns>The page from the server; an error gives one empty page</returns>
        public static EntryPage FindAll(int page, int pageSize, Dictionary<string, string> options)
        {
            var client = RestClientHelper.GetRestClient();
            var request = new RestRequest("workshops/{workshop}/entries")
                .AddUrlSegment("workshop", Settings.Workshop)
                .AddQueryParameter("page", page)
                .AddQueryParameter("per-page", pageSize);
            foreach (KeyValuePair<string, string> keyValuePair in options)
            {
                request.AddQueryParameter(keyValuePair.Key, keyValuePair.Value);
            }
            var response = client.ExecuteGet<EntryPage>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            return new EntryPage() { LastPage = 1, Data = new List<Entry>() };
        }
    }
}
