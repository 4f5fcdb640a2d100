/*
 * Tracks progress per mission type, reachable through the static `Instance` that the latest
 * constructor sets. `InitScore` resets progress, `AddScore` accumulates it, and `IsWin` compares
 * it against the targets in `LevelData.requestMissions`.
 */
using System.Collections.Generic;

public class MissionManager
{
    public static MissionManager Instance;

    public List<Mission> missionScores = new List<Mission>();

    public MissionManager()
    {
        Instance = this;
    }

    /// <summary>
    /// Copies only the types and starts each at zero, so the given target amounts are ignored here.
    /// </summary>
    public void InitScore(List<Mission> missions)
    {
        this.missionScores.Clear();
        for (int i = 0; i < missions.Count; i++)
        {
            Mission newMission = new Mission(0, missions[i].type);
            this.missionScores.Add(newMission);
        }
    }

    public void AddScore(int amount, MissionType missionType)
    {
        // Points for a type that has no tracked mission are dropped.
        Mission m = this.missionScores.Find((Mission obj) => obj.type == missionType);
        if (m != null)
        {
            m.amount += amount;
        }
    }

    public Mission GetMission(MissionType missionType)
    {
        return this.missionScores.Find((Mission obj) => obj.type == missionType);
    }

    /// <summary>
    /// Returns true only when every requested type has met its target; with no requests, it is
    /// true.
    /// </summary>
    public bool IsWin()
    {
        foreach (Mission m in LevelData.requestMissions)
        {
            if (this.GetMission(m.type).amount < m.amount)
            {
                return false;
            }
        }
        return true;
    }
}
