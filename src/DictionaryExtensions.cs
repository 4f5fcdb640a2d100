/*
 * Reads a typed value from a string-keyed object map and converts it to T. It returns the default
 * when the map is null, the key is absent or conversion throws.
 */
using System;
using System.Collections.Generic;

public static class DictionaryExtensions
{
   public static T GetValueOrDefault<T>(this Dictionary<string, object> map, string key)
    {
        return map.GetValueOrDefault(key, default(T));
    }

    public static T GetValueOrDefault<T>(this Dictionary<string, object> map, string key, T defaultValue)
    {
        T result = defaultValue;
        try
        {
            object value = null;
            if (map != null && map.TryGetValue(key, out value))
            {
                // Nullable targets convert to their underlying type, so int? reads like int.
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum)
                {
                    // Enums go through their underlying integral type and are then cast, so a
                    // stored long 2 reads as the member whose value is 2.
                    result = (T)Convert.ChangeType(value, Enum.GetUnderlyingType(type));
                }
                else if (value is IConvertible)
                {
                    result = (T)Convert.ChangeType(value, type);
                }
                else
                {
                    result = (T)value;
                }
            }
        }
        catch
        {
            result = defaultValue;
        }

        return result;
    }
}
