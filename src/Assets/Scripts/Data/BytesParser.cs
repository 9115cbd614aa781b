/*
 * A pass-through parser that hands back the response body bytes unchanged.
 */
namespace Selririx.Moefan.Data
{
    public class BytesParser : ApiParser<byte[]>
    {
        public byte[] Parse(byte[] content)
        {
            return content;
        }
    }
}
