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

    /// <summary>
    /// Reads the saved progress; with nothing saved only car 0 is unlocked and every level is 0.
    /// </summary>
    void Awake()
    {
        instance = this;
        string xmlStr = PlayerPrefs.GetString("VehicleInfo", string.Empty);
        if (xmlStr == string.Empty)
        {
            data = new Data();
            for (int i = 0; i < vehicleModels.Length; i++)
            {
                data.unlocked.Add(i == 0);
                for (int j = 0; j < AttrCount; j++)
                {
                    data.levels.Add(0);
                }
            }
        }
        else
        {
            data = (Data)new XmlSerializer(typeof(Data)).Deserialize(new StringReader(xmlStr));
        }
    }

    public bool IsUnlocked(int idx)
    {
        return data.unlocked[idx];
    }

    public void Unlock(int idx)
    {
        data.unlocked[idx] = true;
    }

    public int GetLevel(int idx, int attr)
    {
        return data.levels[idx * AttrCount + attr];
    }

    public void AddLevel(int idx, int attr)
    {
        if (data.levels[idx * AttrCount + attr] < MaxLevel)
        {
            data.levels[idx * AttrCount + attr]++;
        }
    }

    public GameObject GetCurModel()
    {
        return vehicleModels[data.curSelection];
    }

    public void Save()
    {
        var writer = new StringWriter();
        new XmlSerializer(typeof(Data)).Serialize(writer, data);
        PlayerPrefs.SetString("VehicleInfo", writer.ToString());
    }
}
