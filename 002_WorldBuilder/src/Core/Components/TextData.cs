using Newtonsoft.Json;
using Daltavio.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CsvHelper;
using System.Globalization;
using CsvHelper.Configuration;
using System.IO;


namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Text that is either a CSV translation table, with a key column and language columns, or one
    /// plain string stored under "key".
    /// </summary>
    public class TextData
    {
        [JsonProperty("AssetGuid")] private string m_AssetGuid;

        [JsonIgnore]
        private Dictionary<string, List<string>> m_TextLibrary = new Dictionary<string, List<string>>();
        [JsonIgnore]
        public Dictionary<string, List<string>> TextLibrary => m_TextLibrary;
        [JsonIgnore]
        public int EntriesCount { get; private set; }
        [JsonIgnore]
        private bool m_EntriesCounted;
        [JsonIgnore]
        private List<Language> m_Languages = new List<Language>();

        public TextData() { }

        public string GetText(string key)
        {
            // This is probably a csv when the entry count is 0, lets fail gracefully
            if(EntriesCount == 0)
            {
                // In plain-text mode the single stored string is returned whatever key is asked.
                return m_TextLibrary["key"][0];
            }

            int index = GetLanguageIndex();
            // Throws if the key is missing.
            string text = m_TextLibrary[key][index];
            int englishIndex = m_Languages.FindIndex(l => l.Key == "english");
            if (string.IsNullOrEmpty(text) && englishIndex >= 0) text = m_TextLibrary[key][englishIndex]; // Default to english if no translation is valid
            if (string.IsNullOrEmpty(text)) text = key; // Use the key if the english doesn't work either
            if (string.IsNullOrEmpty(text)) text = "NO TEXT FOUND"; // Else print NO TEXT FOUND
            return text;
        }

        public void AssignValue(string value)
        {
            // Prepare Fields
            m_Languages.Clear();
            m_TextLibrary.Clear();
            m_EntriesCounted = false;
            EntriesCount = 0;

            // Check for chart (csv)
            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture) { MissingFieldFound = null };
            bool isChart = true;
            bool firstRead = false;

            // Prepare a temporary path so that the CSV sees the input as a file path
            var tempPath = System.IO.Path.GetTempPath() + "tmptextfile.txt";
            // Writes to a fixed temp file name, so two calls at once would share the same file.
            File.WriteAllText(tempPath, value);

            try
            {
                using (var reader = new StreamReader(tempPath))
                using (var csv = new CsvReader(reader, config))
                {
                    // Column of the key, set once the headers are parsed.
                    int languageKeyIndex = 0;

                    while (csv.Read())
                    {
                        // Get headers
                        if(isChart && !firstRead)
                        {
                            GetHeaders(csv, out isChart);
                            languageKeyIndex = m_Languages.Find(l => l.Key == "key")?.Index ?? 0;
                            firstRead = true;
                        } 
                        // Get entries if we are a chart
                        else if(isChart && firstRead)
                        {
                            GetEntries(csv, languageKeyIndex);
                        }

                        // Get entries if not a chart
                        if(!isChart)
                        {
                            // Header check failed: the whole input is kept as a single plain text.
                            m_TextLibrary.Add("key", new List<string>());
                            m_TextLibrary["key"].Add(value);
                            break;
                        }
                    }
                }
            }
            finally
            {
                // Cleanup, also when parsing throws
                File.Delete(tempPath);
            }
        }

        /// <summary>
        /// A table needs a "key" column plus at least one column whose name matches a
        /// SystemLanguage name, ignoring case.
        /// </summary>
        private void GetHeaders(CsvReader csv, out bool isChart)
        {
            bool hasKey = false;
            var csvTypes = new List<string>() { "key" };
            // Only as many columns are read as there are names, so extra columns beyond that count
            // are ignored.
            csvTypes.AddRange(Enum.GetNames(typeof(SystemLanguage)).ToList());

            for(int i = 0; i < csvTypes.Count; i++)
            {
                var fieldString = csv.GetField(i)?.ToLower();
                if (string.IsNullOrEmpty(fieldString)) continue;
                foreach(var fieldName in csvTypes)
                {
                    if(fieldString == fieldName.ToLower())
                    {
                        var lang = new Language();
                        lang.Index = i;
                        lang.Key = fieldString;
                        m_Languages.Add(lang);
                        break;
                    }
                }
            }

            foreach(var lang in m_Languages)
            {
                if (lang.Key != "key") continue;

                hasKey = true;
                break;
            }

            if (m_Languages.Count <= 1 || !hasKey)
            {
                m_TextLibrary.Clear();
                isChart = false;
            }
            else
            {
                isChart = true;
            }

            return;
        }

        private void GetEntries(CsvReader csv, int keyIndex)
        {
            string key = csv.GetField(keyIndex);
            // A repeated key throws on Add.
            m_TextLibrary.Add(key, new List<string>());

            foreach (var l in m_Languages)
            {
                string value = csv.GetField(l.Index);
                if (string.IsNullOrEmpty(value)) value = "";
                m_TextLibrary[key].Add(value);
                if (!m_EntriesCounted)
                {
                    // Counted only from the first data row, so it is the number of matched
                    // columns, not rows.
                    EntriesCount += 1;
                }
            }
            m_EntriesCounted = true;
        }

        /// <summary>
        /// The slot of the system language's column in an entry's list, which holds the matched
        /// columns in header order.
        /// </summary>
        private int GetLanguageIndex()
        {
            SystemLanguage currentLanguage = Application.systemLanguage;

            for (int i = 0; i < m_Languages.Count; i++)
            {
                if (m_Languages[i].Key == currentLanguage.ToString().ToLower()) return i;
            }

            // Slot 0 is the fallback when the system language has no column.
            return 0;
        }

        private class Language
        {
            public string Key;
            public int Index;
        }
    }
}
