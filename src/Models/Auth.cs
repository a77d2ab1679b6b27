using RestSharp;
using System.Text.Json.Serialization;
using Werkstattplaner.Utilities;
using Werkstattplaner.Views;

namespace Werkstattplaner.Models
{
    /// <summary>
    /// Anmeldung am Server: das Token und der Benutzer, dem es gehört
    /// </summary>
    class Auth
    {
        [JsonPropertyName("token")]
        public string Token { get; private set; }

        [JsonPropertyName("user")]
        public User User { get; set; }

        public Auth(string token)
        {
            this.Token = token;
        }



        /// <summary>
        /// Meldet sich mit E-Mail und Passwort am Server an
        /// </summary>
        /// <param name="login">Anmeldedaten; bei einem Fehler wird LastErrorMessage gesetzt</param>
        /// <returns>Die Anmeldung oder NULL</returns>
        public static Auth Login(ref Login login)
        {
            var client = RestClientHelper.GetAuthRestClient();
            var request = new RestRequest("login")
                .AddJsonBody(new { email = login.Email, password = login.Password });
            var response = client.ExecutePost<Auth>(request);
            if (response.IsSuccessful)
            {
                return response.Data;
            }
            login.LastErrorMessage = response.Content;
            return null;
        }



        /// <summary>
        /// Zeigt das Anmeldefenster; nach einer Anmeldung wird ihr Token gespeichert.
        /// </summary>
        /// <returns>Die neue Anmeldung oder NULL, wenn sie abgebrochen wurde</returns>
        public static Auth Authenticate()
        {
            LoginWindow loginWindow = new LoginWindow();
            if (loginWindow.ShowDialog() == true)
            {
                Settings.Token = loginWindow.Auth.Token;
                return loginWindow.Auth;
            }
            return null;
        }



        /// <summary>
        /// Meldet dieses Token am Server ab; das gespeicherte Token bleibt unverändert.
        /// </summary>
        /// <returns>true - Abmelden hat geklappt/false - Es ist ein Fehler aufgetreten.</returns>
        public bool Logout()
        {
            var client = RestClientHelper.GetAuthRestClient(this.Token);
            var request = new RestRequest("logout");
            return client.ExecutePost(request).IsSuccessful;
        }
    }
}
