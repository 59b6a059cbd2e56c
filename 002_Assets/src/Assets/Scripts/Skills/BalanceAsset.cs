using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The game balance table: one row (RowAsset, found by its name) per rule, one cell per unit level; shipped as the text
/// asset "BalanceAsset" of the resources (a JSON object of row name -> cells).
/// </summary>
public class BalanceAsset : ScriptableObject
{
	public List<RowAsset> rows = new List<RowAsset>();

	static BalanceAsset instance;

	public static BalanceAsset Instance
	{
		get
		{
			if (instance == null)
			{
				instance = CreateInstance<BalanceAsset>();
				foreach (KeyValuePair<string, JSONNode> cells in JSON.Parse(Resources.Load<TextAsset>("BalanceAsset").text).AsObject.m_Dict)
				{
					RowAsset row = CreateInstance<RowAsset>();
					row.name = cells.Key;
					foreach (JSONNode cell in cells.Value.AsArray)
					{
						row.values.Add(cell.AsFloat);
					}
					instance.rows.Add(row);
				}
			}
			return instance;
		}
	}

	void OnEnable()
	{
		instance = this;
	}

	/// <summary>
	/// The value of the row for the level index (levels past the table take its last cell).
	/// </summary>
	public float getCell(string rowName, int index)
	{
		RowAsset row = rows.Find(r => r != null && r.name == rowName);
		if (row == null || row.values.Count == 0)
		{
			Debug.LogErrorFormat("Balance row '{0}' not found!", rowName);
			return 0f;
		}
		return row.values[Mathf.Clamp(index, 0, row.values.Count - 1)];
	}
}
