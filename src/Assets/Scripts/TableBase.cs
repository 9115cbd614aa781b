/*
 * Builds a lookup dictionary from the serialized pairs on the first GetTable call and caches it,
 * so changes made to the list after that call are not reflected.
 */
namespace Selririx.Moefan
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// インスペクタで設定するキーと値の組の一覧。キーから値を引く辞書としても使う
    /// </summary>
    [Serializable]
    public class TableBase<TKey, TValue, TPair> where TPair : KeyAndValue<TKey, TValue>
    {
        [SerializeField]
        private List<TPair> list = new List<TPair>();

        private Dictionary<TKey, TValue> table;

        public List<TPair> GetList()
        {
            return list;
        }

        public Dictionary<TKey, TValue> GetTable()
        {
            if (table == null)
            {
                table = new Dictionary<TKey, TValue>();
                foreach (TPair pair in list)
                {
                    // Indexer assignment lets a later duplicate key overwrite an earlier one
                    // instead of throwing as Add would, but a null key still throws.
                    table[pair.Key] = pair.Value;
                }
            }
            return table;
        }
    }
}
