/*
 * The HTTP verbs a request can use; only GET, POST and PUT are defined.
 */
namespace Selririx.Moefan.Data
{
    public enum ApiRequestHttpMethod
    {
        Get,
        Post,
        Put,
    }
}
