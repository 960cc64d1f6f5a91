// Stand-in for the CredentialManagement library, which wraps the Windows credential store: keeps
// each saved target's user name and password in a JSON file in the user's application-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace CredentialManagement
{
    public enum CredentialType { Generic = 1 }

    public enum PersistanceType { LocalComputer = 2 }

    public class Credential
    {
        private static readonly object FileLock = new object();

        public string Target { get; set; }
        public CredentialType Type { get; set; }
        public PersistanceType PersistanceType { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The store file; under Mono this lies in ~/.config/CredentialManagement.
        /// </summary>
        public static string StorePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CredentialManagement", "credentials.json");

        public bool Load()
        {
            lock (FileLock)
            {
                if (!ReadStore().TryGetValue(Target, out var saved)) return false;
                Username = saved[0];
                Password = saved[1];
                return true;
            }
        }

        public bool Save()
        {
            lock (FileLock)
            {
                var store = ReadStore();
                store[Target] = new[] { Username, Password };
                Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
                File.WriteAllText(StorePath, JsonConvert.SerializeObject(store, Formatting.Indented));
                return true;
            }
        }

        private static Dictionary<string, string[]> ReadStore()
        {
            return File.Exists(StorePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(StorePath)) ?? new Dictionary<string, string[]>()
                : new Dictionary<string, string[]>();
        }
    }
}
