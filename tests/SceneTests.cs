using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Scenes and the boot chain (issue 6). Only the player preferences are in the build yet: the scenes, the loading
// panel, the cutscenes, the language and the resource loading are in the knot and get their tests once it closes.
public class SceneTests
{
    // PlayerPrefs kept in a folder of the test's own, as a device of its own
    static void WithOwnDevice(Action test)
    {
        string before = Environment.GetEnvironmentVariable("SAGA_DATA_PATH");
        string dir = Path.Combine(Path.GetTempPath(), "saga-scene-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("SAGA_DATA_PATH", dir);
        PlayerPrefs.Reload();
        try
        {
            test();
        }
        finally
        {
            Environment.SetEnvironmentVariable("SAGA_DATA_PATH", before);
            PlayerPrefs.Reload();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void APreferenceIsKeptAcrossARestartOfTheGame()
    {
        WithOwnDevice(() =>
        {
            UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, 601);
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_music, true);

            PlayerPrefs.Reload();

            Assert.Equal(601, UserPrefs.GetIntByKey(UserPrefsKey.key_tutorial_step));
            Assert.True(UserPrefs.GetBoolWithKey(UserPrefsKey.key_music));
            Assert.False(UserPrefs.HasKey(UserPrefsKey.key_sfx));
            Assert.False(UserPrefs.GetBoolWithKey(UserPrefsKey.key_sfx));
        });
    }

    [Fact]
    public void ThePreferencesGoToTheServerAsTextAndAreForgottenAtLogout()
    {
        WithOwnDevice(() =>
        {
            UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, "t01_tutor_01");
            UserPrefs.SetLongWithKey(UserPrefsKey.key_dungeon_timer_start_time, 1500000000123L);

            JSONNode sent = JSON.Parse(UserPrefs.Serialize());
            Assert.Equal("t01_tutor_01", sent["key_started_quest_id"].Value);
            Assert.Equal("1500000000123", sent["key_dungeon_timer_start_time"].Value);
            Assert.Equal(2, sent.Count);

            UserPrefs.rewind(true);
            PlayerPrefs.Reload();

            Assert.False(UserPrefs.HasKey(UserPrefsKey.key_started_quest_id));
            Assert.Equal(string.Empty, UserPrefs.GetStringByKey(UserPrefsKey.key_started_quest_id));
            Assert.Equal(0L, UserPrefs.GetLongByKey(UserPrefsKey.key_dungeon_timer_start_time));
        });
    }
}
