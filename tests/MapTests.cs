using System;
using System.IO;
using AE;
using UnityEngine;
using Xunit;

// Issue 9: the world map (B1) and the city (B2), as far as their files are in the build.
public class MapTests
{
    static MapCloudsControl MakeClouds()
    {
        Engine.Reset();
        var go = new GameObject("clouds");
        go.SetActive(false);
        var clouds = go.AddComponent<MapCloudsControl>();
        clouds.workingMat = new Material(Shader.Find("clouds"));
        clouds.regions2D = new Texture2D[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
        clouds.regions2D[1].SetPixel(1, 1, Color.white);
        go.SetActive(true);
        return clouds;
    }

    [Fact]
    public void CloudsMoveToTheNextRegionAndIgnoreANewTargetWhileMoving()
    {
        MapCloudsControl clouds = MakeClouds();

        clouds.AnimateTo(1);
        Engine.Run(5);
        clouds.AnimateTo(2);
        Assert.Equal(0, clouds.currentIndex);

        Engine.Run(40);
        Assert.Equal(1, clouds.currentIndex);
        Assert.Equal(1, clouds.targetIndex);
    }

    static void FreshPrefs()
    {
        Environment.SetEnvironmentVariable("SAGA_DATA_PATH", Path.Combine(Path.GetTempPath(), "saga-tests-map"));
        PlayerPrefs.Reload();
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void UnlocksOutliveARestartAndTheCityGlowsUntilTheUnlockedRoomWasAnimated()
    {
        FreshPrefs();
        AchievementsManager am = AchievementsManager.Instance;
        Assert.True(am.IsUnlocked(AchievementIndex.None));
        Assert.False(am.IsUnlocked(AchievementIndex.UnlockTemple));

        am.MarkAsUnlocked(AchievementIndex.UnlockLottery);
        Assert.False(am.HasAnyNonAnimatedCityScreens);     // the lottery is no room of the city popup

        am.MarkAsUnlocked(AchievementIndex.UnlockTemple);
        PlayerPrefs.Reload();
        Assert.True(am.IsUnlocked(AchievementIndex.UnlockTemple));
        Assert.True(am.HasAnyNonAnimatedCityScreens);

        am.MarkAsAnimated(AchievementIndex.UnlockTemple);
        Assert.False(am.HasAnyNonAnimatedCityScreens);
    }
}
