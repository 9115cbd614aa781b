/*
 * The kinds of transport failure reported when a request gets no HTTP status.
 */
namespace Selririx.Moefan.Data
{
    // 通信自体のエラー
    public enum RequestError
    {
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut,
        OffLine,
    }
}
