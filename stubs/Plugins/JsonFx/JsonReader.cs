// Stand-in for the JsonFx plug-in's JsonReader: Deserialize<T> handed on to Newtonsoft.Json (public fields and properties, enums by name or number, unknown members skipped).
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Ignore,
		};

		public static T Deserialize<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, Settings);
		}
	}
}
