/*
 * Wraps one SQLite file that holds tags, named string properties and the report. The constructor
 * creates any missing tables, then loads the tags into an observable collection. It subscribes to
 * that collection after loading, so from then on each add, remove or reset is written straight to
 * the file. No connection is kept open: every read and write opens its own unpooled connection and
 * disposes it when done.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Data.Sqlite;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// One user state: a SQLite .ivs file holding the tags, the report and the template it was
    /// created from.
    /// </summary>
    public partial class UserState
    {
        public UserState(string path)
        {
            Path = path;

            // IF NOT EXISTS leaves the tables of an existing file as they are and gives a new file
            // the schema.
            Execute(@"CREATE TABLE IF NOT EXISTS Tags (Name TEXT PRIMARY KEY);
                      CREATE TABLE IF NOT EXISTS Properties (Key TEXT PRIMARY KEY, Value TEXT);
                      CREATE TABLE IF NOT EXISTS ReportItems (Id INTEGER PRIMARY KEY AUTOINCREMENT, Position INTEGER, Data TEXT);");

            Tagset = new ObservableCollection<string>();
            // rowid order returns the tags in the order they were inserted.
            using (var connection = Open())
            using (var command = new SqliteCommand("SELECT Name FROM Tags ORDER BY rowid", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Tagset.Add(reader.GetString(0));
                }
            }

            // Subscribed only after loading, so filling the collection from the file writes
            // nothing back.
            Tagset.CollectionChanged += OnTagsetCollectionChanged;
        }

        public string Path { get; }

        /// <summary>
        /// The tags of this state; adding or removing one stores the change.
        /// </summary>
        public ObservableCollection<string> Tagset { get; }

        /// <summary>
        /// The instrument model of the template the state was created from, or null.
        /// </summary>
        public string InstrumentModel
        {
            // Reads a row of Properties; a key with no row gives null.
            get => GetProperty(nameof(InstrumentModel));
            set => SetProperty(nameof(InstrumentModel), value);
        }

        /// <summary>
        /// The band of the template the state was created from, or null.
        /// </summary>
        public string BandName
        {
            get => GetProperty(nameof(BandName));
            set => SetProperty(nameof(BandName), value);
        }

        public string GetProperty(string key)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand("SELECT Value FROM Properties WHERE Key = $key", connection))
            {
                command.Parameters.AddWithValue("$key", key);
                return command.ExecuteScalar() as string;
            }
        }

        public void SetProperty(string key, string value)
        {
            // INSERT OR REPLACE overwrites the value when the key already has a row.
            Execute("INSERT OR REPLACE INTO Properties (Key, Value) VALUES ($key, $value)", ("$key", key), ("$value", value));
        }

        private SqliteConnection Open()
        {
            // The caller owns the returned open connection and must dispose it; pooling is off, so
            // disposing it closes the file.
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        private void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand(sql, connection))
            {
                foreach (var parameter in parameters)
                {
                    // Null values are passed as DBNull, so the column stores SQL NULL.
                    command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? System.DBNull.Value);
                }

                command.ExecuteNonQuery();
            }
        }

        private void OnTagsetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset carries no old items, so the whole table is rewritten from the collection's
            // current contents.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Execute("DELETE FROM Tags");
                foreach (string tag in Tagset)
                {
                    Execute("INSERT OR IGNORE INTO Tags (Name) VALUES ($name)", ("$name", tag));
                }

                return;
            }

            // Removals run before additions. A replace or move therefore deletes the old name,
            // then inserts the new one.
            foreach (string tag in e.OldItems ?? new string[0])
            {
                Execute("DELETE FROM Tags WHERE Name = $name", ("$name", tag));
            }

            foreach (string tag in e.NewItems ?? new string[0])
            {
                // OR IGNORE stores a name that is already present only once. Removing either copy
                // of a duplicate still deletes the row.
                Execute("INSERT OR IGNORE INTO Tags (Name) VALUES ($name)", ("$name", tag));
            }
        }
    }
}
