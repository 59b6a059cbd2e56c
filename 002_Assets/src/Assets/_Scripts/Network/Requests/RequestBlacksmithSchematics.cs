/*
 * Data types read through the Db attributes and JSON converters for blacksmith data: a schematic
 * response holding schematics and craft materials, a level-to-price table, and a list of material
 * ID counts.
 */
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using System.ComponentModel;
using UnityEngine;

public class RequestBlacksmithSchematics {

	[TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data : DbBase {

		/// <summary>
		/// Both lists are created empty here, so a freshly constructed Data holds no null lists.
		/// </summary>
		public Data() {
			schemas = new InventoryItemInfoList();
			craftMats = new MaterialIDCountList();
		}

		[Db("schemas")]
		public InventoryItemInfoList schemas { get; set; }

		[Db("cmats")]
		public MaterialIDCountList craftMats { get; set; }
	}

}

[TypeConverter(typeof(JSONTableConverter<BSPriceForLevelList, BSPriceForLevel>))]
public class BSPriceForLevelList : DbTable<BSPriceForLevel> {}
[TypeConverter(typeof(JSONClassConverter<BSPriceForLevel>))]
public class BSPriceForLevel : DbBase {
	[Db("l")]
	public int level { get; set; }
	[Db("p")]
	public int price { get; set; }
}

[TypeConverter(typeof(JSONTableConverter<MaterialIDCountList, MaterialIDCount>))]
public class MaterialIDCountList : DbTable<MaterialIDCount> {}
