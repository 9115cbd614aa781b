/*
 * A parser that returns the response body decoded as a UTF-8 string.
 */
using System.Text;

namespace Selririx.Moefan.Data
{
    public class TextParser : ApiParser<string>
    {
        public string Parse(byte[] content)
        {
            return Encoding.UTF8.GetString(content);
        }
    }
}
