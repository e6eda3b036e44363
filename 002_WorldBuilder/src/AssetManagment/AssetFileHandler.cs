/*
 * Reads one named entry of a zip archive fully into memory, and turns such bytes into UTF-8 text,
 * so a text entry is read by passing the result of GetDataFromZipFile to DecodeString. It also
 * keeps a static list of temporary file paths that every caller shares.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.IO.Compression;
using System;
using Daltavio.DataStructures;
using Newtonsoft.Json;

namespace WorldBuilder.AssetManagment
{

    public static class AssetFileHandler
    {
        // This list stores all the registered temporary file paths
        static List<string> tempFiles = new List<string>();

        /// <summary>
        /// Returns null and logs a warning when the entry is absent; the using block closes the
        /// archive on both paths.
        /// </summary>
        public static byte[] GetDataFromZipFile(string path, string entryName)
        {
            using (var archive = ZipFile.OpenRead(path))
            {
                var entry = archive.GetEntry(entryName);
                if(entry != null)
                {
                    using(var stream = entry.Open())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            return ms.ToArray();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Entry '" + entryName + "' not found in the zip archive.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Check for a null from GetDataFromZipFile first, since Encoding.GetString throws on null.
        /// </summary>
        public static string DecodeString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        public static void RegisterTempFilePath(string filePath)
        {
            tempFiles.Add(filePath);
        }
    }
}
