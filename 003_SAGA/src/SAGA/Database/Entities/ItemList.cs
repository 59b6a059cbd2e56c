/*
 * ItemList is the table of items, and each named property is a filter built on itemsWithType that
 * returns a new list.
 */
using System;
using System.ComponentModel;
using Saga.Security;
using Saga.Common;
using Saga.Database.Entities;

namespace Saga.Database.Entities
{
  [TableDb("items", typeof(Item)), TypeConverter(typeof(JSONTableConverter<ItemList, Item>))]
  public class ItemList : DbTable<Item>
  {
    /// <summary>
    /// Matches with a bitwise AND, so an item qualifies if its Type shares any bit with the
    /// requested value. The result is a new list holding the same Item objects and is rebuilt on
    /// every call, so adding to or removing from it does not change this table.
    /// </summary>
    public ItemList itemsWithType(RewardItemType type) {
      ItemList itemsWithTypeList = new ItemList();
      foreach(var item in this) {
        if((item.Type & type) != 0) {
          itemsWithTypeList.Add(item);
        }
      }
      return itemsWithTypeList;
    }
    public ItemList Currencies {
      get { return itemsWithType(RewardItemType.Currency); }
    }
    public ItemList Tokens {
      get { return itemsWithType(RewardItemType.Token); }
    }
    public ItemList Consumables {
      get { return itemsWithType(RewardItemType.Consumable); }
    }
    public ItemList Regions {
      get { return itemsWithType(RewardItemType.Region); }
    }
    public ItemList Experiences {
      get { return itemsWithType(RewardItemType.Experience); }
    }
    public ItemList Equipments {
      get { return itemsWithType(RewardItemType.Equipment); }
    }
    public ItemList Recipies {
      get { return itemsWithType(RewardItemType.Recipe); }
    }
    public ItemList Materials {
      get { return itemsWithType(RewardItemType.Material); }
    }
  }
}
