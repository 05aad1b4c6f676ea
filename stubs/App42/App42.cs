// Small working replacement of App42's cloud storage service, which can't be reached here: a
// document store kept in local JSON files. The folder that APP42_STORE names holds one file a
// collection, <store>/<db>/<collection>.json, a JSON array of documents. There is no sign-in,
// so the keys are not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using com.shephertz.app42.paas.sdk.csharp.storage;

namespace com.shephertz.app42.paas.sdk.csharp {
    public class App42Exception : Exception {
        public App42Exception(string message) : base(message) {
        }
    }

    public class ServiceAPI {
        public ServiceAPI(string apiKey, string secretKey) {
        }

        public StorageService BuildStorageService() {
            return new StorageService();
        }
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.storage {
    public class Storage {
        public class JSONDocument {
            readonly string json;

            public JSONDocument(string json) {
                this.json = json;
            }

            public string GetJsonDoc() {
                return json;
            }
        }

        readonly List<JSONDocument> docs = new List<JSONDocument>();

        public IList<JSONDocument> GetJsonDocList() {
            return docs;
        }
    }

    public class StorageService {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions {
            WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        static string FileOf(string dbName, string collectionName) {
            string store = Environment.GetEnvironmentVariable("APP42_STORE");
            if (string.IsNullOrEmpty(store)) throw new App42Exception("APP42_STORE names no store");
            string path = Path.Combine(store, dbName, collectionName + ".json");
            if (!File.Exists(path)) throw new App42Exception("No collection " + dbName + "/" + collectionName);
            return path;
        }

        /// <summary>
        /// Hands each index whose document's field key holds value to found, then returns those
        /// documents; none found throws App42Exception.
        /// </summary>
        static Storage Find(JsonArray docs, string key, string value, Action<int> found) {
            Storage result = new Storage();
            for (int i = 0; i < docs.Count; i++) {
                if (docs[i]?[key]?.ToString() == value) {
                    found(i);
                    result.GetJsonDocList().Add(new Storage.JSONDocument(docs[i].ToJsonString(options)));
                }
            }
            if (result.GetJsonDocList().Count == 0) throw new App42Exception("No document with " + key + " " + value);
            return result;
        }

        public Storage FindDocumentByKeyValue(string dbName, string collectionName, string key, string value) {
            JsonArray docs = JsonNode.Parse(File.ReadAllText(FileOf(dbName, collectionName))).AsArray();
            return Find(docs, key, value, i => { });
        }

        /// <summary>
        /// Puts jsonDoc in place of each document whose field key holds value and writes the
        /// collection back.
        /// </summary>
        public Storage UpdateDocumentByKeyValue(string dbName, string collectionName, string key, string value, string jsonDoc) {
            string path = FileOf(dbName, collectionName);
            JsonArray docs = JsonNode.Parse(File.ReadAllText(path)).AsArray();
            Storage result = Find(docs, key, value, i => docs[i] = JsonNode.Parse(jsonDoc));
            File.WriteAllText(path, docs.ToJsonString(options) + "\n");
            return result;
        }
    }
}
