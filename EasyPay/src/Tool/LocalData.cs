/*
 * Where the account keeps values across runs (token, login type, cached user, use counts): one
 * JSON file under the user's application data folder. EnvironmentHelper tells whether this is the
 * store (UWP) build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace EasyPay.Tool
{
    public static class EnvironmentHelper
    {
        public static bool IsUWPEnvironment { get; set; }
    }

    public static class LocalDataFactory
    {
        private static readonly LocalData localData = new LocalData(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasyPay", "LocalData.json"));

        public static LocalData GetLocalDataByCurrentEnv()
        {
            return localData;
        }
    }

    public class LocalData
    {
        private readonly string filePath;

        public LocalData(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// The stored text, or null when the key is unset.
        /// </summary>
        public string GetValue(string key)
        {
            lock (this)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Stores the value; null removes the key.
        /// </summary>
        public void SetValue(string key, string value)
        {
            lock (this)
            {
                var values = Load();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, JsonConvert.SerializeObject(values));
            }
        }

        private Dictionary<string, string> Load()
        {
            return File.Exists(filePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
        }
    }
}
