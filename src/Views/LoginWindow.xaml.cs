using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaktionslogik für LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        internal Auth Auth { get; private set; }

        /// <summary>
        /// Konstruktor der Klasse <see cref="LoginWindow"/>
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
        }

        #region Methods
        /// <summary>
        /// Anmeldeprozess
        /// </summary>
        private void login()
        {
            Login login = new Login(txtEmail.Text, txtPassword.Password);
            // login is passed by ref so its LastErrorMessage can be shown when no Auth is
            // returned.
            Auth = Auth.Login(ref login);

            if (Auth != null)
            {
                if(Auth.User.Verified)
                {
                    // DialogResult true tells the caller that sign-in succeeded. An unverified
                    // user keeps the window open.
                    DialogResult = true;
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Anmeldung nicht möglich." + "\n\n" + "Bitte E-Mail Adresse bestätigen.", "Anmeldung fehlgeschlagen!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Not signed in: closing asks again and the caller gets no Auth.
                    Auth = null;
                }
            }
            else
            {
                MessageBox.Show("Anmeldung nicht möglich." + "\n\n" + "Weitere Informationen:" + "\n" + login.LastErrorMessage, "Anmeldung fehlgeschlagen!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Event-Handler des Click-Events eines Buttons zum anmelden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            login();
        }

        /// <summary>
        /// Event-Handler des KeyDown-Events einer Textbox zum Anmelden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the password box signs in the same way as the button.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                login();
            }
        }

        /// <summary>
        /// Beim Schließen des Fensters wird die Anmeldung abgebrochen (wenn nicht angemeldet)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void winLogin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Ask only while no Auth has been obtained. Closing after a successful sign-in passes
            // without a prompt.
            if (Auth == null)
            {
                if (MessageBox.Show("Wollen Sie die Anmeldung wirklich abbrechen?", "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion
    }
}
