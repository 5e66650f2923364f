/*
 * Keeps a top-six score table as one static instance, stored as XML in PlayerPrefs under
 * "Ranking". Load must run before any other static member, since they all read instance. It builds
 * six empty records when nothing is stored and does nothing once loaded. NewRecord inserts a score
 * in descending order in memory only, and Save writes the whole table back.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

[XmlRoot]
public class Ranking
{
    public class Record
    {
        [XmlAttribute]
        public ulong score;

        [XmlAttribute]
        public double distance;

        [XmlAttribute]
        public int vehicleIndex;
    }

    [XmlElement]
    public List<Record> records = new List<Record>();

    public const int recordCount = 6;

    static Ranking instance;

    public static ulong RecordScore(int rank)
    {
        // rank runs from 0, the highest, to recordCount - 1.
        return instance.records[rank].score;
    }

    public static double RecordDistance(int rank)
    {
        return instance.records[rank].distance;
    }

    public static void Load()
    {
        if (instance != null)
            return;

        string xmlStr = PlayerPrefs.GetString("Ranking", string.Empty);
        if (xmlStr == string.Empty)
        {
            instance = new Ranking();

            for (int i = 0; i < recordCount; ++i)
                instance.records.Add(new Record());
        }
        else
        {
            var serializer = new XmlSerializer(typeof(Ranking));
            var ms = new MemoryStream(Encoding.Default.GetBytes(xmlStr));
            var reader = new StreamReader(ms);
            instance = (Ranking)serializer.Deserialize(XmlReader.Create(reader));
        }
    }

    public static void Save()
    {
        var ms = new MemoryStream();
        var writer = new StreamWriter(ms);

        var serializer = new XmlSerializer(typeof(Ranking));
        serializer.Serialize(writer, instance);

        ms.Seek(0, SeekOrigin.Begin);
        var reader = new StreamReader(ms);

        string buffer = reader.ReadToEnd();

        PlayerPrefs.SetString("Ranking", buffer);
    }

    public static ulong GetBestScore()
    {
        ulong score = 0;

        // Scans every slot instead of reading slot 0; it returns 0 when all slots are empty.
        for (int i = 0; i < recordCount; i++)
        {
            if (score < instance.records[i].score)
                score = instance.records[i].score;
        }

        return score;
    }

    public static double GetBestDistance()
    {
        double dist = 0;

        for (int i = 0; i < recordCount; i++)
        {
            if (dist < instance.records[i].distance)
                dist = instance.records[i].distance;
        }

        return dist;
    }
    

    //fail : 99
	public static int NewRecord(ulong score, double distance, int index)
	{
        // Returns the slot taken, or 99 when the score is 0 or no higher than every stored score;
        // a tie never displaces an existing record.
        if (score == 0)
            return 99;

		for (int i = 0; i < recordCount; ++i)
		{
            if (score > instance.records[i].score)
			{
				// Shifts the lower records down one slot and drops the last. Inserting at rank 1
				// moves 4 to 5, then 3 to 4, 2 to 3 and 1 to 2, discarding the old 5.
				for (int j = recordCount - 1; j >= i + 1; --j)
                    instance.records[j] = instance.records[j - 1];

                instance.records[i] = new Record();
                instance.records[i].score = score;
                instance.records[i].distance = distance;
                instance.records[i].vehicleIndex = index;

				return i;
			}
		}

		return 99;
	}
}
