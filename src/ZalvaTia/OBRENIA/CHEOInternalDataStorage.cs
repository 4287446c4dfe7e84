/*
 * Keyed property bag for components: Set stores any value under a string key, replacing an earlier
 * value under the same key, and Get casts it back.
 */
using System.Collections.Generic;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// コンポーネントが名前付きで保持するデータ
    /// </summary>
    public class CHEOInternalDataStorage
    {
        private Dictionary<string, object> m_DataTable = new Dictionary<string, object>();

        public void Set<T>(string key, T value)
        {
            m_DataTable[key] = value;
        }

        /// <summary>
        /// keyに格納された値、無ければdefault(T)
        /// </summary>
        public T Get<T>(string key)
        {
            if (m_DataTable.TryGetValue(key, out object value))
            {
                // A value stored as another type makes this cast throw InvalidCastException rather
                // than return the default.
                return (T)value;
            }
            return default(T);
        }
    }
}
