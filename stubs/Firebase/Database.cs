// Stand-in for the Firebase Realtime Database (Firebase.Database), the game's database server: one
// JSON tree kept in database.json in the save folder, read and written on each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static FirebaseDatabase instance;

        public static FirebaseDatabase DefaultInstance { get { return instance ?? (instance = new FirebaseDatabase()); } }

        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

        public DatabaseReference GetReference(string path) { return RootReference.Child(path); }

        internal static string FilePath { get { return Path.Combine(Engine.SaveFolder, "database.json"); } }

        internal static JObject Load()
        {
            return File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }
    }

    public sealed class DatabaseReference
    {
        readonly string[] path;

        internal DatabaseReference(string[] path) { this.path = path; }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path.Concat(pathString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        /// <summary>
        /// Reads the file and returns a task that has already finished. The real Firebase task
        /// finishes later, when the server answers.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            try
            {
                return Task.FromResult(new DataSnapshot(FirebaseDatabase.Load()).Child(string.Join("/", path)));
            }
            catch (Exception e)
            {
                return Task.FromException<DataSnapshot>(e);
            }
        }

        /// <summary>Replaces the node; JSON null removes it.</summary>
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            try
            {
                JObject root = FirebaseDatabase.Load();
                JToken value = JToken.Parse(jsonValue);
                JObject node = root;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    if (!(node[path[i]] is JObject next)) node[path[i]] = next = new JObject();
                    node = next;
                }
                if (path.Length == 0) root = value as JObject ?? new JObject();
                else if (value.Type == JTokenType.Null) node.Remove(path[path.Length - 1]);
                else node[path[path.Length - 1]] = value;
                File.WriteAllText(FirebaseDatabase.FilePath, root.ToString());
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    public sealed class DataSnapshot
    {
        readonly JToken token;

        internal DataSnapshot(JToken token) { this.token = token; }

        /// <summary>Null where nothing is stored; a leaf's value, or a dictionary of the children.</summary>
        public object Value { get { return Convert(token); } }

        /// <summary>
        /// The argument is ignored here. In Firebase, true gives the export format, which carries
        /// priorities.
        /// </summary>
        public object GetValue(bool useExportFormat) { return Value; }

        public DataSnapshot Child(string path)
        {
            JToken node = token;
            foreach (string key in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                node = (node as JObject)?[key];
            return new DataSnapshot(node);
        }

        static object Convert(JToken node)
        {
            if (node is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
            // A stored JSON array gives null here, while Firebase hands such data back as a list.
            return node is JValue v ? v.Value : null;
        }
    }
}
