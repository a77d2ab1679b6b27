/*
 * Represents one row of the [entry] table and reads and writes it through Dapper. Each database
 * access opens its own SqlConnection from Settings.SqlConnectionString. Status and Car_status are
 * turned into pack URIs for traffic-light images. The replacement-car properties query
 * [replacement_car_entry] by ID every time they are read. Persist inserts the row or updates it
 * depending on ID and stamps the audit fields with Settings.Username. Remove deletes the linked
 * rows first and then the entry itself.
 */
using Dapper;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Sql
{
    public class Entry
    {
        public int ID { get; set; }
        public int Status { get; set; }
        public int Car_status { get; set; }
        public DateTime Date_of_delivery { get; set; }
        public DateTime Date_of_pickup { get; set; }
        public bool Waiting { get; set; }
        public string Customer { get; set; }
        public string Vehicle { get; set; }
        public string Repair_description { get; set; }
        public bool Inspection { get; set; }
        public bool Done { get; set; }
        /// <summary>
        /// The four audit properties have private setters, so within this class only Persist
        /// assigns them.
        /// </summary>
        public DateTime Created_at { get; private set; }
        public string Created_from { get; private set; }
        public DateTime Updated_at { get; private set; }
        public string Updated_from { get; private set; }


        public string Trafficlight
        {

            get
            {
                // Status 0, 1 and 2 map to the red, yellow and green images. Any other value gives
                // an empty string.
                switch (Status)
                {
                    case 0: return "pack://application:,,,/Resources/trafficlight_red.png";
                    case 1: return "pack://application:,,,/Resources/trafficlight_yellow.png";
                    case 2: return "pack://application:,,,/Resources/trafficlight_green.png";
                    default: return "";
                }
            }
        }

        public string Car_trafficlight
        {
            get
            {
                // Car_status 0 gives the empty light and 1 gives blue. Any other value gives an
                // empty string.
                switch (Car_status)
                {
                    case 0: return "pack://application:,,,/Resources/trafficlight_empty.png";
                    case 1: return "pack://application:,,,/Resources/trafficlight_blue.png";
                    default: return "";
                }
            }
        }

        public bool Has_replacement_car
        {
            get
            {
                // Each read opens a connection and runs a COUNT query. An unsaved entry has ID 0,
                // so it is counted against entry_id 0.
                var count = 0;
                using (IDbConnection db = new SqlConnection(Settings.SqlConnectionString))
                {
                    count = db.ExecuteScalar<int>($"SELECT COUNT(*) FROM [replacement_car_entry] WHERE [entry_id] = @Entry_id", new { Entry_id = ID });
                }
                return count > 0;
            }
            // Assigned values are discarded; the value always comes from the database.
            set
            {

            }
        }

        public string Replacement_car_names
        {
            get
            {
                // The name of each linked row's Replacement_car is joined with ", ". For example,
                // cars A and B give "A, B", and no rows give an empty string.
                var names = "";
                using (IDbConnection db = new SqlConnection(Settings.SqlConnectionString))
                {
                    foreach (var rce in db.Query<ReplacementCarEntry>($"SELECT * FROM [replacement_car_entry] WHERE [entry_id] = @Entry_id", new { Entry_id = ID }).ToList())
                    {
                        if (names != "")
                        {
                            names += ", ";
                        }
                        names += rce.Replacement_car.Name;
                    }
                }
                return names;
            }
            set
            {

            }
        }

        public String Date_of_pickup_text {
            get {
                // Waiting takes precedence over Date_of_pickup. Otherwise the result is a
                // two-digit day, month and year followed by 24-hour time.
                if (Waiting)
                {
                    return "Wartet";
                }
                return Date_of_pickup.ToString("dd.MM.yy HH:mm");
            }
            set { /* nothing to do */ }
        }

        public void Persist()
        {
            using (IDbConnection db = new SqlConnection(Settings.SqlConnectionString))
            {
                // ID 0 marks an entry that has not been inserted yet. The trailing SELECT
                // SCOPE_IDENTITY() returns the new key, and storing it in ID makes later calls
                // take the update branch.
                if (ID == 0)
                {
                    Created_at = DateTime.Now;
                    Created_from = Settings.Username;
                    Updated_at = DateTime.Now;
                    Updated_from = Settings.Username;
                    this.ID = db.Query<int>($"INSERT INTO [entry] ([date_of_delivery], [date_of_pickup], [waiting], [status], [car_status], [customer], [vehicle], [repair_description], [inspection], [done], [created_at], [created_from], [updated_at], [updated_from]) Values(@Date_of_delivery, @Date_of_pickup, @Waiting, @Status, @Car_status, @Customer, @Vehicle, @Repair_description, @Inspection, @Done, @Created_at, @Created_from, @Updated_at, @Updated_from); SELECT SCOPE_IDENTITY()", this).Single();
                }
                else
                {
                    // The update leaves created_at and created_from out, so the creation stamp
                    // stays as first written.
                    Updated_at = DateTime.Now;
                    Updated_from = Settings.Username;
                    db.Execute($"UPDATE [entry] SET [date_of_delivery] = @Date_of_delivery, [date_of_pickup] = @Date_of_pickup, [Waiting] = @Waiting, [status] = @Status, [car_status] = @Car_status, [customer] = @Customer, [Vehicle] = @Vehicle, [repair_description] = @Repair_description, [inspection] = @Inspection, [done] = @Done, [updated_at] = @Updated_at, [updated_from] = @Updated_from WHERE [id] = @ID", this);
                }
            }
        }

        public void Remove()
        {
            using (IDbConnection db = new SqlConnection(Settings.SqlConnectionString))
            {
                // The linked replacement-car rows are deleted before the entry, so none are left
                // pointing at a removed id.
                db.Execute($"DELETE [replacement_car_entry] WHERE [entry_id] = @ID", new { ID = ID });
                db.Execute($"DELETE [entry] WHERE [id] = @ID", new { ID = ID });
            }
        }
    }
}
