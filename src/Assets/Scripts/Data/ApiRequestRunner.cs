/*
 * A persistent behaviour that hosts request coroutines and holds one static HttpClient, exposed
 * through Client.
 */
using System.Net.Http;
using Selririx.Framework;

namespace Selririx.Api
{
    // APIリクエストの通信待ちコルーチンを動かすオブジェクト(シーンをまたいで残る)
    public class ApiRequestRunner : ApplicationSelririxMonoBehaviour<ApiRequestRunner>
    {
        public static readonly HttpClient Client = new HttpClient();
    }
}
