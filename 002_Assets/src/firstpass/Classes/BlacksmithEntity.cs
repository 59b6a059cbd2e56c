/*
 * Plain data shapes for blacksmith exchanges. MaterialIDCount and each nested Data class derive
 * from DbBase, map their properties to short keys through Db attributes, and convert through
 * JSONClassConverter. SceneBlacksmith reads RequestBlacksmithCraft.Data from DBOutput after a
 * craft and keeps MaterialIDCount lists as craft materials.
 */
using System.ComponentModel;
using AE;
using Saga.Database;
using Saga.Database.Entities;

[TypeConverter (typeof(JSONClassConverter<MaterialIDCount>))]
public class MaterialIDCount : DbBase
{
	/// <summary>
	/// The parameterless form starts with an empty id and a zero count.
	/// </summary>
	public MaterialIDCount ()
	{
		id = string.Empty;
		count = 0;
	}

	public MaterialIDCount (string id, int count)
	{
		this.id = id;
		this.count = count;
	}

	[Db ("iid")]
	public string id { get; set; }

	[Db ("count")]
	public int count { get; set; }
}

public class RequestBlacksmithCraft
{
	public RequestBlacksmithCraft ()
	{
	}

	[TypeConverter (typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data ()
		{
		}

		[Db ("citems")]
		public InventoryItemInfoList items { get; set; }
	}
}

public class RequestBlacksmithAddSchematicSlots
{
	public RequestBlacksmithAddSchematicSlots ()
	{
	}

	[TypeConverter (typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data ()
		{
		}

		[Db ("sc")]
		public int SlotsCount { get; set; }
	}
}

public class RequestBlacksmithLevelUp
{
	public RequestBlacksmithLevelUp ()
	{
	}

	[TypeConverter (typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data ()
		{
		}

		[Db ("bsl")]
		public int BlacksmithLevel { get; set; }
	}
}
