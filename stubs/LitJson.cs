// Stand-in for LitJson, which NuGet doesn't serve: the JsonData reading that SongController does, parsed by System.Text.Json.
using System.Text.Json;

namespace LitJson {

	public class JsonData {
		readonly JsonElement element;

		internal JsonData(JsonElement element){ this.element = element; }

		public JsonData this[string key] { get { return new JsonData(element.GetProperty(key)); } }
		public JsonData this[int index] { get { return new JsonData(element[index]); } }
		public int Count { get { return element.GetArrayLength(); } }

		// A string's value, a number as it is written.
		public override string ToString(){
			return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
		}
	}

	public static class JsonMapper {
		public static JsonData ToObject(string json){
			return new JsonData(JsonDocument.Parse(json).RootElement);
		}
	}
}
