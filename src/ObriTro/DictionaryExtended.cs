using System;
using System.Collections.Generic;
using System.Globalization;

namespace ObriTro
{
    /// <summary>
    /// Read access to a JSON object. A null dictionary reads as empty, a missing key gives the
    /// default value, and JSON numbers are converted to the type asked for.
    /// </summary>
    public class DictionaryExtended
    {
        private Dictionary<string, object> m_dict;

        public DictionaryExtended(Dictionary<string, object> dict)
        {
            m_dict = dict ?? new Dictionary<string, object>();
        }

        public T Get<T>(string key)
        {
            object value;
            if (!m_dict.TryGetValue(key, out value) || value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            return default(T);
        }
    }
}
