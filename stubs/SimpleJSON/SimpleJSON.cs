// Replacement of the SimpleJSON library, handing on to System.Text.Json: only the members that
// src/ calls. A node's ToString() is its JSON text, so a string keeps its quotes; its Value is the
// plain string.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
    public class JSONNode {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        protected readonly JsonNode node;

        public JSONNode(JsonNode node) {
            this.node = node;
        }

        public JSONNode this[string key] {
            get { return new JSONNode(node[key]); }
        }

        public string Value {
            get { return node.ToString(); }
        }

        public override string ToString() {
            return node.ToJsonString(options);
        }
    }

    public class JSONClass : JSONNode {
        public JSONClass() : base(new JsonObject()) {
        }

        public void Add(string key, string value) {
            node[key] = value;
        }
    }

    public static class JSON {
        public static JSONNode Parse(string json) {
            return new JSONNode(JsonNode.Parse(json));
        }
    }
}
