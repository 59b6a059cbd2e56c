/*
 * Keeps string pairs in two parallel lists matched by position and searched linearly with Equals.
 * Add appends without checking for duplicates. The getter returns the first match or null. The
 * setter updates every matching key and never adds a new pair.
 */
using System;
using System.Collections.Generic;


public class KeyValueList
{
    List<string> keys;
    List<string> values;

    public KeyValueList()
    {
        keys = new List<string>();
        values = new List<string>();
    }

    public string this[string key]
    {
        get
        {
            for (int i = 0; i < keys.Count; ++i)
            {
                if (keys[i].Equals(key))
                    return values[i];
            }
            return null;
        }
        set
        {
            for (int i = 0; i < keys.Count; ++i)
            {
                if (keys[i].Equals(key))
                    values[i] = value;
            }
        }
    }

    public void Add(string key, string value)
    {
        keys.Add(key);
        values.Add(value);
    }

    public void Remove(string key)
    {
        // Removes only the first pair with this key; later duplicates stay.
        int index = keys.IndexOf(key);
        if (index >= 0)
        {
            values.RemoveAt(index);
            keys.RemoveAt(index);
        }
    }

    public void Clear()
    {
        keys.Clear();
        values.Clear();
    }
}
