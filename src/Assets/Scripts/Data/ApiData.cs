/*
 * Generic containers matching the JSON body shapes the API returns: a single entry, a list under
 * entry, an empty object, or a maintenance message.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Data
{
    // {"entry": {...}}
    public class ApiDataSimple<T>
    {
        public T entry;
    }

    // {"entry": [...]}
    public class ApiDataList<T>
    {
        public List<T> entry;

        public ApiDataList()
        {
        }
    }

    // {}
    public class ApiDataEmpty
    {
    }

    // メンテナンス中(503)のbody
    public class ApiDataMaintenace
    {
        public string message;
    }
}
