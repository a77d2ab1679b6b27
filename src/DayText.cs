/*
 * Holds one free text and colour per calendar date and writes it to the day_text table through
 * Dapper. Dapper binds the @ parameters in the SQL to this object's properties by name. Persist
 * chooses between insert and update and stamps the audit fields with the current time and
 * Settings.Username.
 */
using Dapper;
using System.Data.SqlClient;
using System;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Sql
{
    public class DayText
    {
        public int ID { get; set; }

        public DateTime Date { get; set; }

        public string Text { get; set; }

        public string Color { get; set; }


        public DateTime Created_at { get; private set; }

        public string Created_from { get; private set; }

        public DateTime Updated_at { get; private set; }

        public string Updated_from { get; private set; }


        public void Persist()
        {
            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
            {
                string sql;

                // A row is inserted only when the object has no ID and no row exists yet for the
                // date. Otherwise the existing row for the same date is updated, so calling
                // Persist again for a date with ID 0 overwrites the text instead of adding a row.
                if (this.ID == 0 && dbConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM [day_text] WHERE [date] = @Date", this) == 0)
                {
                    this.Created_at = DateTime.Now;
                    this.Created_from = Settings.Username;
                    this.Updated_at = DateTime.Now;
                    this.Updated_from = Settings.Username;
                    sql = "INSERT INTO [day_text] ([date], [text], [color], [created_at], [created_from], [updated_at], [updated_from]) Values(@Date, @Text, @Color, @Created_at, @Created_from, @Updated_at, @Updated_from)";
                }
                else
                {
                    this.Updated_at = DateTime.Now;
                    this.Updated_from = Settings.Username;
                    // The update matches on the date, not on ID, and leaves the created fields in
                    // the database untouched.
                    sql = "UPDATE [day_text] SET [text] = @Text, [color] = @Color, [updated_at] = @Updated_at, [updated_from] = @Updated_from WHERE [date] = @Date";
                }

                dbConnection.Execute(sql, this);
            }
        }
    }
}
