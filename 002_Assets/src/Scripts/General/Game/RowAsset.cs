/*
 * Stores one row of floats as a ScriptableObject asset. OnEnable creates the list if it is
 * missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class RowAsset : ScriptableObject
{
	public List<float> values;

    private void OnEnable()
    {
        if (values == null)
        {
            values = new List<float>();
        }
    }
}
