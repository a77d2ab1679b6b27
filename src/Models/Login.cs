namespace Werkstattplaner.Models
{
    /// <summary>
    /// Anmeldedaten für <see cref="Auth.Login"/>
    /// </summary>
    class Login
    {
        public string Email { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// Wird gesetzt, wenn die Anmeldung fehlschlägt
        /// </summary>
        public string LastErrorMessage { get; set; }

        public Login(string email, string password)
        {
            this.Email = email;
            this.Password = password;
        }
    }
}
