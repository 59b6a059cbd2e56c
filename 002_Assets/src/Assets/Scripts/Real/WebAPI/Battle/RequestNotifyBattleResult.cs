/*
 * Data shapes for a battle result notification: an experience coefficient plus a list of per-unit
 * leveling records, each property bound to a short key by its Db attribute. The start fields in
 * UnitLevelingInfo carry no Db attribute, unlike the tagged properties. findInfoByUnitId gives
 * callers a lookup by unit id into the list.
 */
using Saga.Database;
using Saga.Database.Entities;

[System.ComponentModel.TypeConverter(typeof(JSONClassConverter<UnitLevelingInfo>))]
public class UnitLevelingInfo: DbBase {
  [Db("uid")]
  public string UnitId { get; set; }
  [Db("lvl")]
  public int Level { get; set; }
  [Db("exp")]
  public float Experience { get; set; }
  [Db("expmin")]
  public float MinExperienceAtCurrentLevel { get; set; }
  [Db("expmax")]
  public float MaxExperienceAtCurrentLevel { get; set; }
  [Db("expg")]
  public int ExpGained { get; set; }

  // start
  public int LeveStart = 0;
  public float ExperienceStart = 0;
  public float MinExperienceAtLevelStart = 0;
  public float MaxExperienceAtLevelStart = 0;
}

[System.ComponentModel.TypeConverter(typeof(JSONTableConverter<UnitLevelingInfoList, UnitLevelingInfo>))]
public class UnitLevelingInfoList: DbTable<UnitLevelingInfo> {
  public UnitLevelingInfoList() {
  }

  /// <summary>
  /// Linear scan that returns the first entry whose UnitId matches, so with duplicate ids the
  /// earlier one wins; returns null when nothing matches or the list is empty.
  /// </summary>
  public UnitLevelingInfo findInfoByUnitId(string uid) {
    foreach (var info in this) {
      if (info.UnitId == uid) {
        return info;
      }
    }

    return null;
  }
}

[System.ComponentModel.TypeConverter(typeof(JSONClassConverter<RequestNotifyBattleResult>))]
public class RequestNotifyBattleResult : DbBase
{
	public RequestNotifyBattleResult()
	{
	  UnitsLevelingInfo = new UnitLevelingInfoList();
	}

  [Db("exp_coef")]
  public float ExperienceCoefficent { get; set; }
  [Db("leveling")]
  public UnitLevelingInfoList UnitsLevelingInfo { get; set; }
}
