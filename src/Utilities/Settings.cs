/*
 * Wraps the application's user settings in static properties, and each setter writes its value and
 * saves at once, so every assignment is stored on its own. The SQL values feed two
 * connection-string builders, one with the database and one without, and the windows open
 * connections through SqlConnectionString. The password is stored encrypted with the Windows data
 * protection API for the current user. Its getter is private, so the clear text leaves the class
 * only inside a connection string. The API, token and workshop values serve the REST requests, and
 * Workshop fills the URL segment in booking requests.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;

namespace Werkstattplaner.Utilities
{
    internal static class Settings
    {
        public static bool IsFirstRun
        {
            get { return Properties.Settings.Default.IsFirstRun; }
            set
            {
                Properties.Settings.Default.IsFirstRun = value;
                // Because every setter saves, changing several values writes the settings store
                // once per value.
                Properties.Settings.Default.Save();
            }
        }

        public static Point WindowLocation
        {
            get { return Properties.Settings.Default.WindowLocation; }
            set
            {
                Properties.Settings.Default.WindowLocation = value;
                Properties.Settings.Default.Save();
            }
        }

        public static Size WindowSize
        {
            get { return Properties.Settings.Default.WindowSize; }
            set
            {
                Properties.Settings.Default.WindowSize = value;
                Properties.Settings.Default.Save();
            }
        }

        public static WindowState WindowState
        {
            get { return Properties.Settings.Default.WindowState; }
            set
            {
                Properties.Settings.Default.WindowState = value;
                Properties.Settings.Default.Save();
            }
        }



        public static string SqlServer
        {
            get { return Properties.Settings.Default.SqlServer; }
            set
            {
                Properties.Settings.Default.SqlServer = value;
                Properties.Settings.Default.Save();
            }
        }

        public static string SqlDatabase
        {
            get { return Properties.Settings.Default.SqlDatabase; }
            set
            {
                Properties.Settings.Default.SqlDatabase = value;
                Properties.Settings.Default.Save();
            }
        }

        public static bool SqlTrustedConnection
        {
            get { return Properties.Settings.Default.SqlTrustedConnection; }
            set
            {
                Properties.Settings.Default.SqlTrustedConnection = value;
                Properties.Settings.Default.Save();
            }
        }

        public static string SqlUsername
        {
            get { return Properties.Settings.Default.SqlUsername; }
            set
            {
                Properties.Settings.Default.SqlUsername = value;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Extra entropy passed to both Protect and Unprotect; changing it makes stored passwords
        /// undecryptable, and the getter then returns an empty string.
        /// </summary>
        private static readonly byte[] entropy = Encoding.Unicode.GetBytes("Ein bisschen Pfeffer!");
        public static string SqlPassword
        {
            // Private, so only the connection-string builders in this class read the clear text.
            private get
            {
                try
                {
                    var encryptedBytes = Convert.FromBase64String(Properties.Settings.Default.SqlPassword);
                    // With CurrentUser scope, only the same Windows user can decrypt the value.
                    var decryptedBytes = ProtectedData.Unprotect(encryptedBytes, entropy, DataProtectionScope.CurrentUser);
                    return Encoding.Unicode.GetString(decryptedBytes);
                }
                catch
                {
                    // Any failure, such as an unset or undecodable setting or a value protected
                    // under another user, gives an empty string instead of an exception.
                    return "";
                }
            }
            set
            {
                // The UTF-16 bytes produced here must match the decoding in the getter.
                var clearBytes = Encoding.Unicode.GetBytes(value);
                var encryptedBytes = ProtectedData.Protect(clearBytes, entropy, DataProtectionScope.CurrentUser);
                Properties.Settings.Default.SqlPassword = Convert.ToBase64String(encryptedBytes);
                Properties.Settings.Default.Save();
            }
        }

        public static string SqlConnectionString
        {
            get
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder["Server"] = SqlServer;
                sqlConnectionStringBuilder["Database"] = SqlDatabase;
                // With a trusted connection the Windows login is used, so no user or password is
                // added.
                sqlConnectionStringBuilder["Trusted_Connection"] = SqlTrustedConnection;
                if (!SqlTrustedConnection)
                {
                    sqlConnectionStringBuilder["User Id"] = SqlUsername;
                    sqlConnectionStringBuilder["Password"] = SqlPassword;
                }
                return sqlConnectionStringBuilder.ConnectionString;
            }
        }

        public static string SqlConnectionStringWithoutDatabase
        {
            get
            {
                // Same as SqlConnectionString without the database key, so the server is reached
                // without naming a database.
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder["Server"] = SqlServer;
                sqlConnectionStringBuilder["Trusted_Connection"] = SqlTrustedConnection;
                if (!SqlTrustedConnection)
                {
                    sqlConnectionStringBuilder["User Id"] = SqlUsername;
                    sqlConnectionStringBuilder["Password"] = SqlPassword;
                }
                return sqlConnectionStringBuilder.ConnectionString;
            }
        }

        public static string Username
        {
            get
            {
                // Under a trusted connection no SQL user is set, so the Windows account name is
                // reported; otherwise the SQL login name is.
                if (SqlTrustedConnection)
                {
                    return WindowsIdentity.GetCurrent().Name;
                }
                else
                {
                    return SqlUsername;
                }
            }
        }


        public static int RefreshTime
        {
            get { return Properties.Settings.Default.RefreshTime; }
            set
            {
                Properties.Settings.Default.RefreshTime = value;
                Properties.Settings.Default.Save();
            }
        }

        public static DateTime DefaultDeliveryTime
        {
            get { return Properties.Settings.Default.DefaultDeliveryTime; }
            set
            {
                Properties.Settings.Default.DefaultDeliveryTime = value;
                Properties.Settings.Default.Save();
            }
        }

        public static DateTime DefaultPickupTime
        {
            get { return Properties.Settings.Default.DefaultPickupTime; }
            set
            {
                Properties.Settings.Default.DefaultPickupTime = value;
                Properties.Settings.Default.Save();
            }
        }

        public static Size EntryWindowSize
        {
            get { return Properties.Settings.Default.EntryWindowSize; }
            set
            {
                Properties.Settings.Default.EntryWindowSize = value;
                Properties.Settings.Default.Save();
            }
        }

        public static bool WindowSettingsSaved
        {
            get { return Properties.Settings.Default.WindowSettingsSaved; }
            set
            {
                Properties.Settings.Default.WindowSettingsSaved = value;
                Properties.Settings.Default.Save();
            }
        }

        public static string APIBaseURL
        {
            get { return Properties.Settings.Default.APIBaseURL; }
        }

        public static string APIBaseURLWithVersion
        {
            // Joins the base and the version with a slash.
            get { return APIBaseURL + "/" + Properties.Settings.Default.APIVersion; }
        }

        public static string Token
        {
            get { return Properties.Settings.Default.Token; }
            set
            {
                Properties.Settings.Default.Token = value;
                Properties.Settings.Default.Save();
            }
        }

        public static string Workshop
        {
            // Used as the workshop URL segment in the booking requests.
            get { return Properties.Settings.Default.Workshop; }
            set
            {
                Properties.Settings.Default.Workshop = value;
                Properties.Settings.Default.Save();
            }
        }
    }
}
