/*
 * Polls a web service through a DatabaseWorker and keeps Data as the latest full answer, turning
 * each JSON row into a T by reflection. setData compares each row's raw JSON text with the text
 * kept from the previous answer to decide which items are new or changed. An answer that cannot be
 * read leaves Data and the stored rows as they were.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;
using prirotra.Tools;

namespace prirotra.Network
{
    /// <summary>
    /// Mirror of the rows a web service answers for a query: a JSON array of objects whose names are
    /// T's properties, keyed by their ID. Answers are applied during Update: new or changed rows go to
    /// OnDataAdded, and OnDataChanged follows when the rows changed.
    /// </summary>
    public class DatabaseLinker<T>
    {
        readonly DatabaseWorker worker = new DatabaseWorker();
        /// <summary>
        /// Raw JSON text of each row of the last accepted answer, keyed by ID; it is the baseline
        /// for spotting changed rows.
        /// </summary>
        Dictionary<long, string> rows = new Dictionary<long, string>();

        public string URL { get; private set; }
        public Dictionary<long, T> Data { get; private set; } = new Dictionary<long, T>();
        public EventVoid OnDataChanged { get; set; }
        public Action<T> OnDataAdded { get; set; }
        public StringEvent OnLog { get; set; }

        public DatabaseLinker(string url)
        {
            URL = url;
            worker.OnResult += setData;
            worker.OnLog += s => OnLog?.Invoke(s);
        }

        /// <summary>
        /// Asks URL?query; its rows replace Data.
        /// </summary>
        public void RefreshData(string query)
        {
            worker.QueRequest(URL + "?" + query);
        }

        public virtual void Update()
        {
            worker.Update();
        }

        void setData(string answer)
        {
            var data = new Dictionary<long, T>();
            var text = new Dictionary<long, string>();
            var added = new List<T>();
            try
            {
                using (var doc = JsonDocument.Parse(answer))
                {
                    foreach (var row in doc.RootElement.EnumerateArray())
                    {
                        var item = toItem(row);
                        // T must have a public property named ID that converts to long; it keys
                        // both dictionaries.
                        long id = Convert.ToInt64(typeof(T).GetProperty("ID").GetValue(item));
                        var raw = row.GetRawText();
                        // Example: the last answer had rows 1 and 2, and a new answer edits row 2
                        // and adds row 3. Rows 2 and 3 go into added, while the unchanged row 1 is
                        // kept without an event.
                        if (!rows.TryGetValue(id, out var old) || old != raw)
                            added.Add(item);
                        data[id] = item;
                        text[id] = raw;
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                OnLog?.Invoke($"Unreadable answer: {e.Message}");
                return;
            }

            // Removed rows count as a change even when nothing was added: any old ID missing from
            // the new text marks it.
            bool changed = added.Count > 0 || rows.Keys.Any(id => !text.ContainsKey(id));
            // Data and rows are replaced before the events fire, so handlers see the new state.
            Data = data;
            rows = text;
            foreach (var item in added)
                OnDataAdded?.Invoke(item);
            if (changed)
                OnDataChanged?.Invoke();
        }

        static T toItem(JsonElement row)
        {
            // boxed, so that the properties of a struct can be set
            object item = Activator.CreateInstance(typeof(T));
            foreach (var column in row.EnumerateObject())
            {
                var prop = typeof(T).GetProperty(column.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Unknown columns, read-only properties and JSON nulls are skipped, which leaves
                // those properties at their defaults.
                if (prop != null && prop.CanWrite && column.Value.ValueKind != JsonValueKind.Null)
                    prop.SetValue(item, convert(column.Value, prop.PropertyType));
            }
            return (T)item;
        }

        static object convert(JsonElement value, Type type)
        {
            // Strings are unquoted, while numbers and other values use their JSON text, so 42
            // becomes "42" and ChangeType turns it into the property's type.
            var s = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            if (type == typeof(string))
                return s;
            if (type == typeof(IPEndPoint))
                return IPEndPoint.Parse(s);
            if (type == typeof(DateTime))
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
