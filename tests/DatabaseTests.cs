/*
 * Checks that DungeonQuest and DungeonQuestList read the server's short keys into their
 * properties. It also checks that ToJSON writes JSON that parses back to the same values. Other
 * cases pin what Parse returns and what it leaves behind for a wrong JSON shape and for bad field
 * values.
 */
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using SimpleJSON;
using Xunit;

// The game database: entities read from the server's JSON through DbBase/DbTable and written back.
public class DatabaseTests
{
    /// <summary>
    /// Short keys as the server sends them: qy becomes Y, wvs the stages, mlst their monsters, nts
    /// the trap skill and itms the items.
    /// </summary>
    const string Encounter =
        "{\"id\":\"dq7\",\"status\":\"Completed\",\"etyp\":\"Monsters\",\"qid\":\"q1\",\"qp\":5,\"qx\":2,\"qy\":3,\"exp\":12.5,\"mandatory\":true," +
        "\"wvs\":[{\"mmms\":3,\"mlst\":[{\"mid\":\"orc\",\"type\":\"Selected\",\"slot\":\"FrontLeft\",\"level\":12,\"ellitness\":\"Boss\",\"perks\":[]}]}]," +
        "\"nts\":{\"sid\":\"trap-spikes\",\"cslot\":\"Front\",\"csnd\":\"snd_trap\"}," +
        "\"itms\":[{\"id\":\"r1\",\"itemId\":\"potion\",\"count\":2,\"lvl\":1},{\"id\":\"r2\",\"itemId\":\"sword\",\"count\":1,\"lvl\":4}]}";

    /// <summary>
    /// Shared by the first parse and by the round trip, so both must give exactly these values.
    /// </summary>
    static void AssertEncounter(DungeonQuest dq)
    {
        Assert.Equal("dq7", (string)dq.Id);
        Assert.Equal(QuestStatus.Completed, dq.status);
        Assert.Equal(EncounterType.Monsters, dq.EncounterType);
        Assert.Equal(12.5f, (float)dq.experience);
        Assert.True(dq.isMandatory);
        Assert.Equal(3, dq.Y);
        MonsterRef orc = dq.Stages[0].monsters[0];
        Assert.Equal(3, dq.Stages[0].maxMonstersCount);
        Assert.Equal("orc", (string)orc.monsterId);
        Assert.Equal(12, (int)orc.monsterLevel);
        Assert.Equal(Slots.FrontLeft, orc.monsterSlot);
        Assert.Equal(Ellitness.Boss, orc.monsterEllitness);
        Assert.Equal("trap-spikes", dq.NegativeTrapSkillRef.SkillID);
        Assert.Equal(2, dq.Items.Count);
        Assert.Equal(4, dq.Items.findById("r2").Level);
    }

    [Fact]
    public void EncounterParsesFromServerJsonAndWritesBackToTheSameValues()
    {
        var dq = new DungeonQuest();
        Assert.True(dq.Parse(Encounter));
        AssertEncounter(dq);

        // The written JSON goes through a new object, which must pass the same checks.
        string written = dq.ToJSON.ToString();
        var again = new DungeonQuest();
        Assert.True(again.Parse(written));
        AssertEncounter(again);

        var floor = new DungeonQuestList();
        // A table parses from a JSON array. Changing the copy's id to dq8 gives two rows that
        // findById tells apart.
        Assert.True(floor.Parse("[" + Encounter + "," + written.Replace("\"dq7\"", "\"dq8\"") + "]"));
        Assert.Equal(2, floor.Count);
        Assert.Equal(12, (int)floor.findById("dq8").Stages[0].monsters[0].monsterLevel);
    }

    [Fact]
    public void AnArrayWhereAnObjectIsExpectedIsAParseError()
    {
        var dq = new DungeonQuest();
        // An array where an object is expected fails with InvalidJSON.
        Assert.False(dq.Parse("[" + Encounter + "]"));
        Assert.Equal(DbBase.ParseErrorCodes.InvalidJSON, dq.parseError);
    }

    [Fact]
    public void AnObjectWhereATableIsExpectedLeavesTheTableEmpty()
    {
        var floor = new DungeonQuestList();
        // The row added beforehand is gone after the failed parse.
        floor.Add(new DungeonQuest());
        Assert.False(floor.Parse(Encounter));
        Assert.Empty(floor);
    }

    [Fact]
    public void BadFieldValuesFallBackToDefaultsAndTheRestStillParses()
    {
        var dq = new DungeonQuest();
        // The unknown status and the 'nts' given as a string rather than an object fall back to
        // defaults. id and qx still read, and no error is recorded.
        Assert.True(dq.Parse("{\"id\":\"dq9\",\"status\":\"Vanished\",\"nts\":\"{not json\",\"qx\":7}"));
        Assert.Equal(DbBase.ParseErrorCodes.None, dq.parseError);
        Assert.Equal(default(QuestStatus), dq.status);
        Assert.Null(dq.NegativeTrapSkillRef);
        Assert.Equal(7, dq.X);
    }

    [Fact]
    public void AGameEventKeepsTheParametersSetOnItWhenWrittenAndReadBack()
    {
        var sent = new Saga.Database.Entities.Net.NetEvent();
        // A parameter can be read back at once, and it survives ToJSON and Parse into a new event.
        sent.setParam("slot", "Front");
        Assert.Equal("Front", sent.getParam("slot"));

        var read = new Saga.Database.Entities.Net.NetEvent();
        Assert.True(read.Parse(sent.ToJSON.ToString()));
        Assert.Equal("Front", read.getParam("slot"));
    }
}
