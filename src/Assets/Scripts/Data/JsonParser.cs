/*
 * Decodes the body as UTF-8 and deserializes the JSON text into T with JsonFx.
 */
using System.Text;

namespace Selririx.Moefan.Data
{
    public class JsonParser<T> : ApiParser<T>
    {
        public T Parse(byte[] content)
        {
            return JsonFx.Json.JsonReader.Deserialize<T>(Encoding.UTF8.GetString(content));
        }
    }
}
