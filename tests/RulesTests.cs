/*
 * Checks three rule systems: per-car unlocks and attribute levels saved through PlayerPrefs and
 * read back after a scene load, the light cycle of a CrossModel stepped frame by frame, and the
 * Ranking table's order, insertion results and saved form.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's rules outside a run: saved car progress, the crossing lights, the ranking table.</summary>
public class RulesTests : GameTest
{
    [Fact]
    public void VehicleProgressIsSavedAndReadBackInTheNextScene()
    {
        var info = VehicleInfo.instance;
        Assert.True(info.IsUnlocked(0));
        Assert.False(info.IsUnlocked(2));
        info.Unlock(2);
        // Seven AddLevel calls leave brake at 5, so the level stops at that cap.
        for (int i = 0; i < 7; i++)
            info.AddLevel(2, (int)VehicleInfo.eAttrId.brake);
        Assert.Equal(5, info.GetLevel(2, (int)VehicleInfo.eAttrId.brake));
        info.data.curSelection = 2;
        info.Save();

        PlayerPrefs.FilePath = PlayerPrefs.FilePath; // read the file again, as a new run does
        Engine.LoadScene("GamePlay");
        var fresh = VehicleInfo.instance;
        // A new instance after the scene load means the checks below read saved data, not the old
        // object.
        Assert.NotSame(info, fresh);
        Assert.True(fresh.IsUnlocked(0));
        Assert.True(fresh.IsUnlocked(2));
        Assert.False(fresh.IsUnlocked(1));
        Assert.Equal(5, fresh.GetLevel(2, (int)VehicleInfo.eAttrId.brake));
        Assert.Equal(0, fresh.GetLevel(2, (int)VehicleInfo.eAttrId.speed));
        Assert.Equal(2, fresh.data.curSelection);
    }

    [Fact]
    public void CrossLightsAlternateBetweenRoadAndSideStreet()
    {
        var cross = new GameObject("Cross").AddComponent<CrossModel>();
        cross.roadGreenTime = 3f;
        cross.sideGreenTime = 2f;
        // Waiting out the current green and then the red lands on the first frame of a road green
        // phase, whatever phase the cross began in.
        while (cross.IsGreenLight(Vector3.forward))
            Engine.Step();
        while (!cross.IsGreenLight(Vector3.forward))
            Engine.Step();
        // The road's green phase has just begun.
        Assert.False(cross.IsGreenLight(Vector3.right));
        Engine.Run(2.9f);
        Assert.True(cross.IsGreenLight(Vector3.forward));
        Assert.True(cross.IsGreenLight(Vector3.back));
        Assert.False(cross.IsGreenLight(Vector3.right));
        // At 3.1 s the 3 s road green is over and the side street is green.
        Engine.Run(0.2f);
        Assert.False(cross.IsGreenLight(Vector3.forward));
        Assert.False(cross.IsGreenLight(Vector3.back));
        Assert.True(cross.IsGreenLight(Vector3.right));
        // At 5.1 s the 3 + 2 s cycle has wrapped and the road is green again.
        Engine.Run(2f);
        Assert.True(cross.IsGreenLight(Vector3.forward));
        Assert.False(cross.IsGreenLight(Vector3.left));
    }

    [Fact]
    public void RankingKeepsTheSixBestScoresInOrder()
    {
        Ranking.Load();
        // 99 is the return when a score takes no place, and a zero score does not enter the table.
        Assert.Equal(99, Ranking.NewRecord(0, 500, 0));
        for (ulong s = 100; s <= 600; s += 100)
            Ranking.NewRecord(s, s * 10, 0);
        // 450 falls between 500 and 400, so NewRecord returns its index, 2.
        Assert.Equal(2, Ranking.NewRecord(450, 4500, 3));
        Assert.Equal(600ul, Ranking.RecordScore(0));
        Assert.Equal(500ul, Ranking.RecordScore(1));
        Assert.Equal(450ul, Ranking.RecordScore(2));
        Assert.Equal(4500, Ranking.RecordDistance(2));
        Assert.Equal(200ul, Ranking.RecordScore(5)); // 100 was pushed off
        // 150 is below the lowest kept score, 200, so it gets 99 and the table stays as it was.
        Assert.Equal(99, Ranking.NewRecord(150, 1500, 0));
        Assert.Equal(200ul, Ranking.RecordScore(5));
    }

    [Fact]
    public void RankingSaveLeavesTheTableInPlayerPrefs()
    {
        Ranking.Load();
        Ranking.NewRecord(777, 1234.5, 4);
        Ranking.Save();
        Assert.Contains("777", PlayerPrefs.GetString("Ranking", ""));
        ForgetRanking();
        // Loading again refills the table from the saved string, and the unused slot 1 reads 0.
        Ranking.Load();
        Assert.Equal(777ul, Ranking.RecordScore(0));
        Assert.Equal(1234.5, Ranking.RecordDistance(0));
        Assert.Equal(0ul, Ranking.RecordScore(1));
        Assert.Equal(777ul, Ranking.GetBestScore());
    }
}
