using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The car list and the player's progress: which cars are bought, each car's six upgrade levels and
/// the selected car. Progress is kept in PlayerPrefs under "VehicleInfo".
/// </summary>
public class VehicleInfo : MonoBehaviour
{
    public enum eAttrId { speed, accel, turning, brake, gasoline, skill }

    public enum DriveAttrib { Sprint, Ignition, Turn, Brake, Gasoline, Skill }

    private const int AttrCount = 6;
    private const int MaxLevel = 5;

    /// <summary>
    /// Base price of one level per attribute, in eAttrId order; the next level costs base * (level + 1).
    /// </summary>
    public static int[] LevelUpCost = { 300, 300, 200, 200, 250, 500 };

    public static VehicleInfo instance;

    public GameObject[] vehicleModels;
    public string[] vehicleNames;
    public int[] unlockCost;
    public int[] unlockAchievement;

    public class Data
    {
        public int curSelection;
        public List<bool> unlocked = new List<bool>();
        // Flattened as car * AttrCount + attribute.
        public List<int> levels = new List<int>();
    }

    public Data data;

    private const string prefsKey = "VehicleInfo";

    void Awake()
    {
        instance = this;
        Load();
    }

    public bool IsUnlocked(int idx)
    {
        if (idx == 0)
        {
            return true;
        }
        return idx > 0 && idx < data.unlocked.Count && data.unlocked[idx];
    }

    public void Unlock(int idx)
    {
        if (idx >= 0 && idx < data.unlocked.Count)
        {
            data.unlocked[idx] = true;
        }
    }

    public int GetLevel(int idx, int attr)
    {
        int i = LevelIndex(idx, attr);
        return i < 0 ? 0 : data.levels[i];
    }

    public void AddLevel(int idx, int attr)
    {
        int i = LevelIndex(idx, attr);
        if (i >= 0 && data.levels[i] < MaxLevel)
        {
            data.levels[i]++;
        }
    }

    public GameObject GetCurModel()
    {
        return vehicleModels[data.curSelection];
    }

    public void Save()
    {
        var serializer = new XmlSerializer(typeof(Data));
        var writer = new StringWriter();
        serializer.Serialize(writer, data);
        PlayerPrefs.SetString(prefsKey, writer.ToString());
    }

    void Load()
    {
        data = null;
        string xmlStr = PlayerPrefs.GetString(prefsKey, string.Empty);
        if (xmlStr != string.Empty)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(Data));
                data = (Data)serializer.Deserialize(new StringReader(xmlStr));
            }
            catch (System.InvalidOperationException)
            {
                Debug.Log("VehicleInfo: saved data unreadable, starting fresh");
                data = null;
            }
        }
        if (data == null)
        {
            data = new Data();
        }
        Fit();
    }

    /// <summary>
    /// Pads the saved lists to the current car list (new entries locked, level 0), keeps car 0
    /// unlocked and the selection on a real car.
    /// </summary>
    void Fit()
    {
        int count = vehicleModels != null && vehicleModels.Length > 0 ? vehicleModels.Length : 1;
        if (data.unlocked == null)
        {
            data.unlocked = new List<bool>();
        }
        if (data.levels == null)
        {
            data.levels = new List<int>();
        }
        while (data.unlocked.Count < count)
        {
            data.unlocked.Add(false);
        }
        while (data.levels.Count < count * AttrCount)
        {
            data.levels.Add(0);
        }
        data.unlocked[0] = true;
        for (int i = 0; i < data.levels.Count; i++)
        {
            data.levels[i] = Mathf.Clamp(data.levels[i], 0, MaxLevel);
        }
        if (data.curSelection < 0 || data.curSelection >= count)
        {
            data.curSelection = 0;
        }
    }

    int LevelIndex(int idx, int attr)
    {
        if (idx < 0 || attr < 0 || attr >= AttrCount)
        {
            return -1;
        }
        int i = idx * AttrCount + attr;
        return i < data.levels.Count ? i : -1;
    }
}
