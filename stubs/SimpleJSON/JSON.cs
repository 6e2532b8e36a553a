// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode, written from the game's callers; parsing is handed on to System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>Text that is not JSON gives an empty node (== null), so its keys all read as missing.</summary>
		public static JSONNode Parse(string aJSON)
		{
			try { return new JSONNode(string.IsNullOrEmpty(aJSON) ? null : JsonNode.Parse(aJSON)); }
			catch (JsonException) { return new JSONNode(null); }
		}
	}

	/// <summary>A parsed value; a missing key or a JSON null gives a node that == null.</summary>
	public class JSONNode
	{
		readonly JsonNode node;

		internal JSONNode(JsonNode node) { this.node = node; }

		public JSONNode this[string aKey] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(aKey, out var v) ? v : null);

		/// <summary>A string's text; other values as JSON text; null when missing.</summary>
		public string Value => node == null ? null
			: node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

		public static explicit operator string(JSONNode d) => d?.Value;

		public static bool operator ==(JSONNode a, object b)
		{
			if (b is JSONNode n && n.node == null) b = null;
			return b == null ? a is null || a.node == null : ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) => !(a == b);
		public override bool Equals(object obj) => this == obj;
		public override int GetHashCode() => node?.GetHashCode() ?? 0;
		public override string ToString() => node?.ToJsonString() ?? "";
	}
}
