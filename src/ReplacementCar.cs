/*
 * Stores a replacement car directly in an SQL Server table through Dapper, with a fresh connection
 * for each call. Persist inserts when ID is 0 and updates otherwise. Remove only flags the row as
 * deleted. Both stamp the audit fields with the local time and Settings.Username before writing.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Sql
{
    /// <summary>
    /// A replacement car of the workshop. ID 0 means it is not stored yet.
    /// </summary>
    public class ReplacementCar
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Registration_number { get; set; }
        public string Calendar_color { get; set; }
        public bool Inactive { get; set; }
        public DateTime Created_at { get; private set; }
        public string Created_from { get; private set; }
        public DateTime Updated_at { get; private set; }
        public string Updated_from { get; private set; }

        public void Persist()
        {
            // Dapper opens the closed connection itself, and the using block disposes it after the
            // single statement.
            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
            {
                if (ID == 0)
                {
                    // Insert
                    Created_at = DateTime.Now;
                    Created_from = Settings.Username;

                    Updated_at = DateTime.Now;
                    Updated_from = Settings.Username;
                    // Each @ parameter is read from the property of this object with the same
                    // name. SCOPE_IDENTITY runs in the same batch, so it returns the identity of
                    // this insert, and Single throws unless exactly one row comes back.
                    ID = dbConnection.Query<int>("INSERT INTO [replacement_car] ([name], [registration_number], [calendar_color], [inactive], [deleted], [created_at], [created_from], [updated_at], [updated_from]) Values(@Name, @Registration_number, @Calendar_color, @Inactive, 0, @Created_at, @Created_from, @Updated_at, @Updated_from); SELECT SCOPE_IDENTITY()", this).Single();
                }
                else
                {
                    // Update
                    Updated_at = DateTime.Now;
                    Updated_from = Settings.Username;

                    // Created_at, Created_from and deleted are left as they are in the row.
                    dbConnection.Execute("UPDATE [replacement_car] SET [name] = @Name, [registration_number] = @Registration_number, [calendar_color] = @Calendar_color, [inactive] = @Inactive, [updated_at] = @Updated_at, [updated_from] = @Updated_from WHERE [id] = @ID", this);
                }
            }
        }

        /// <summary>
        /// Marks the car deleted instead of deleting the row, so bookings that use it can still
        /// show it.
        /// </summary>
        public void Remove()
        {
            Updated_at = DateTime.Now;
            Updated_from = Settings.Username;

            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
            {
                // Name and the other data fields are not written here; only the flag and the
                // update stamps change.
                dbConnection.Execute("UPDATE [replacement_car] SET [deleted] = 1, [updated_at] = @Updated_at, [updated_from] = @Updated_from WHERE [id] = @ID", this);
            }
        }

        /// <summary>
        /// The combo box of the entry window shows this text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
