/*
 * Holds the outcome of one API call: the status code, the parsed data on success, the error code,
 * and the raw body. ContentAsText decodes the raw body as UTF-8, returning an empty string when
 * there is no body.
 */
using System.Text;

namespace Selririx.Moefan.Data
{
    // レスポンス
    public class ApiResponse<T>
    {
        public int StatusCode { get; set; }

        // パーサーで変換したデータ(成功時のみ)
        public T Data { get; set; }

        // エラーコード(エラー時のbodyの"error")
        public string Error { get; set; }

        public byte[] Content { get; set; }

        public string ContentAsText
        {
            get { return Content == null ? string.Empty : Encoding.UTF8.GetString(Content); }
        }
    }
}
