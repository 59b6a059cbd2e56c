/*
 * Holds an array of Unity objects set on the component and looks one up by its object name.
 */
using System;
using UnityEngine;

public class DbContainer<T> : MonoBehaviour where T : UnityEngine.Object{

    public T[] list;
    public string Tag;

    /// <summary>
    /// Linear scan that returns the first object whose name matches exactly, or null when none
    /// does.
    /// </summary>
    public T find(string aName)
    {
        foreach (T obj in list)
        {
            if (obj.name == aName)
            {
                return obj;
            }
        }
        return null;
    }

    public void addObject(T obj)
    {

    }

    public void removeAllObjects()
    {

    }
}
