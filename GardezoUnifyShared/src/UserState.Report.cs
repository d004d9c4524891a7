/*
 * Keeps the report items as rows of the ReportItems table, created in UserState.cs. Each row holds
 * the serialized model text and an integer Position that sets the order. Each call opens its own
 * connection through Open or Execute. Every method that writes raises ReportChanged after its
 * statements have run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Gardezo.UnifyShared
{
    /// <summary>
    /// The report of a user state: its items, stored in order, each as the text of its model.
    /// </summary>
    public partial class UserState
    {
        /// <summary>
        /// Raised when an item is added, changed, removed or moved.
        /// </summary>
        public event EventHandler ReportChanged;

        /// <summary>
        /// Items come back sorted by Position, with Id breaking ties. Each pair has the Id as its
        /// key and the stored model text as its value.
        /// </summary>
        public List<KeyValuePair<long, string>> LoadReportItems()
        {
            var items = new List<KeyValuePair<long, string>>();

            using (var connection = Open())
            using (var command = new SqliteCommand("SELECT Id, Data FROM ReportItems ORDER BY Position, Id", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    items.Add(new KeyValuePair<long, string>(reader.GetInt64(0), reader.GetString(1)));
                }
            }

            return items;
        }

        public long AddReportItem(string data)
        {
            // The new item goes after the current last one: with positions 0, 1 and 2 it gets 3,
            // and in an empty table it gets 1. last_insert_rowid runs on the same connection, so
            // it returns the new row's Id.
            using (var connection = Open())
            using (var command = new SqliteCommand(@"INSERT INTO ReportItems (Position, Data) VALUES ((SELECT IFNULL(MAX(Position), 0) + 1 FROM ReportItems), $data);
                                                     SELECT last_insert_rowid();", connection))
            {
                command.Parameters.AddWithValue("$data", data);
                long id = (long)command.ExecuteScalar();
                ReportChanged?.Invoke(this, EventArgs.Empty);
                return id;
            }
        }

        public void UpdateReportItem(long id, string data)
        {
            Execute("UPDATE ReportItems SET Data = $data WHERE Id = $id", ("$id", id), ("$data", data));
            ReportChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveReportItem(long id)
        {
            Execute("DELETE FROM ReportItems WHERE Id = $id", ("$id", id));
            ReportChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the new tag in place of the old one in every item.
        /// </summary>
        public void RenameReportTag(string oldTag, string newTag)
        {
            // Deserializes every item but writes back only those holding the old tag. Only the
            // first occurrence in an item is replaced. The event is raised once, even when no item
            // held the tag.
            foreach (var item in LoadReportItems())
            {
                var model = Models.ReportItemModel.Deserialize(item.Value);
                int index = model.Tags.IndexOf(oldTag);
                if (index >= 0)
                {
                    model.Tags[index] = newTag;
                    Execute("UPDATE ReportItems SET Data = $data WHERE Id = $id", ("$id", item.Key), ("$data", model.Serialize()));
                }
            }

            ReportChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the order of the items, given as their ids.
        /// </summary>
        public void SetReportItemOrder(IList<long> ids)
        {
            // Positions come from list indexes: ids [7, 3] give item 7 Position 0 and item 3
            // Position 1. Items left out of the list keep their old Position. Each update runs on
            // its own connection.
            for (int i = 0; i < ids.Count; i++)
            {
                Execute("UPDATE ReportItems SET Position = $position WHERE Id = $id", ("$id", ids[i]), ("$position", i));
            }

            ReportChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
