// Stand-in for the MyJson library (lightszero): Parse builds IJsonNode trees, here over System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MyJson
{
	public interface IJsonNode
	{
		IList<IJsonNode> AsList();
		IDictionary<string, IJsonNode> asDict();
		string AsString();
		bool AsBool();
	}

	public class JsonNode_Object : Dictionary<string, IJsonNode>, IJsonNode
	{
		public IList<IJsonNode> AsList() { throw new InvalidCastException("not a JSON array"); }
		public IDictionary<string, IJsonNode> asDict() { return this; }
		public string AsString() { throw new InvalidCastException("not a JSON value"); }
		public bool AsBool() { throw new InvalidCastException("not a JSON value"); }
	}

	public class JsonNode_Array : List<IJsonNode>, IJsonNode
	{
		public IList<IJsonNode> AsList() { return this; }
		public IDictionary<string, IJsonNode> asDict() { throw new InvalidCastException("not a JSON object"); }
		public string AsString() { throw new InvalidCastException("not a JSON value"); }
		public bool AsBool() { throw new InvalidCastException("not a JSON value"); }
	}

	// A string, number, true/false or null; text is the string itself or the JSON text of the others.
	public class JsonNode_Value : IJsonNode
	{
		public readonly JsonValueKind kind;
		public readonly string text;
		public JsonNode_Value(JsonValueKind kind, string text) { this.kind = kind; this.text = text; }

		public IList<IJsonNode> AsList() { throw new InvalidCastException("not a JSON array"); }
		public IDictionary<string, IJsonNode> asDict() { throw new InvalidCastException("not a JSON object"); }
		public string AsString() { return kind == JsonValueKind.Null ? null : text; }
		public bool AsBool() { return kind == JsonValueKind.True || text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase); }
	}

	public class MyJson
	{
		public static IJsonNode Parse(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
		}

		private static IJsonNode Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var o = new JsonNode_Object();
					foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = Convert(p.Value);
					return o;
				case JsonValueKind.Array:
					var a = new JsonNode_Array();
					foreach (JsonElement i in e.EnumerateArray()) a.Add(Convert(i));
					return a;
				case JsonValueKind.String:
					return new JsonNode_Value(e.ValueKind, e.GetString());
				default:
					return new JsonNode_Value(e.ValueKind, e.GetRawText());
			}
		}
	}
}
