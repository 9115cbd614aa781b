/*
 * Serializable pair with public fields, so Unity can save and edit it; TableBase requires its pair
 * type to derive from this class.
 */
namespace Selririx.Moefan
{
    using System;

    /// <summary>
    /// インスペクタで設定するキーと値の組
    /// </summary>
    [Serializable]
    public class KeyAndValue<TKey, TValue>
    {
        public TKey Key;
        public TValue Value;

        public KeyAndValue(TKey key, TValue value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
