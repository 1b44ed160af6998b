/*
 * Holds the quest's train repair state as JSON-serializable classes in a static field. Deserialize
 * loads the saved state from persistent storage, or from the bundled settings asset if no save
 * exists. It then overwrites each part's MinLevel and Price from the bundled settingsDetails
 * asset, so prices follow the asset while repair status follows the save. Serialize writes the
 * current state and, when no level save exists, also a second copy that RestoreFromDestination2
 * copies back. updateMinMoneyValue stores a price threshold in PlayerPrefs, which GetminMoneyValue
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QuestTrainInfo
{
    private static string destination = Path.Combine(Application.persistentDataPath, "quest_save.dat");
    /// <summary>
    /// Snapshot that is written only when no level save exists. RestoreFromDestination2 copies it
    /// back over the main file.
    /// </summary>
    private static string destination2 = Path.Combine(Application.persistentDataPath, "quest_save2.dat");

    [Serializable]
    public  class Trains
    {
        public List<Train> in_game;
        public List<Train> not_ingame;
    }

    [Serializable]
    public class Train
    {
        public string Name;
        public List<TrainPart> parts_repaired;
        public List<TrainPart> parts_unrepaired;
    }

    [Serializable]
    public class TrainPart
    {
        public string NameView;
        public string NameInternal;
        public int MinLevel;
        public int Price;

        public bool IsFree()
        {
            // The threshold is 1000000, so a Price of 999999 returns false.
            return (Price >= 1000000);// true if not_fix
        }

        /// <summary>
        /// Copies only the balance values. Names, and the list a part sits in, stay as saved.
        /// </summary>
        public void UpdateByAnother(TrainPart another)
        {
            MinLevel = another.MinLevel;
            Price    = another.Price;
        }
    }

    [Serializable]
    public class Trains2
    {
        public List<Train2> trains;
    }

    [Serializable]
    public class Train2
    {
        public string Name;
        public List<TrainPart> parts;
    }
    
    public static Trains questTrainsInfo = null;
    public static void Deserialize()
    {
        // настройки квеста как дата и потом как asset иначе
        if (File.Exists(destination))
        {
            questTrainsInfo = JsonUtility.FromJson<Trains>(File.ReadAllText(destination));
        }
        else
        {
            TextAsset quest_trains_info_file = (TextAsset)Resources.Load("questSettings/settings", typeof(TextAsset));
            questTrainsInfo = JsonUtility.FromJson<Trains>(quest_trains_info_file.text);
        }
        //по forсериализовать состояние деталей и наложить на старые
        TextAsset quest_trains_info_file2 = (TextAsset)Resources.Load("questSettings/settingsDetails", typeof(TextAsset));
        Trains2 trains_file_def = JsonUtility.FromJson<Trains2>(quest_trains_info_file2.text);

        foreach (Train train in questTrainsInfo.in_game)
        {
            // Every in-game train and part needs a match in settingsDetails, because a failed Find
            // returns null and the next access throws.
            Train2 trainDef = trains_file_def.trains.Find(x => x.Name == train.Name);
            foreach (TrainPart trainPart in train.parts_repaired)
            {
                trainPart.UpdateByAnother(trainDef.parts.Find(x => x.NameInternal == trainPart.NameInternal));
            }
            foreach (TrainPart trainPart in train.parts_unrepaired)
            {
                trainPart.UpdateByAnother(trainDef.parts.Find(x => x.NameInternal == trainPart.NameInternal));
            }
        }
    }

    public static void InitDefault()
    {
        // With both files gone, the next Deserialize falls back to the bundled asset. File.Delete
        // does nothing if a file is absent.
        File.Delete(destination);
        File.Delete(destination2);
    }

    public static void Serialize()
    {
        File.WriteAllText(destination, JsonUtility.ToJson(questTrainsInfo));
        if (!LevelSerializer.isExist())
        {
            File.WriteAllText(destination2, JsonUtility.ToJson(questTrainsInfo));
            // Also records the money held at the level's start, alongside the snapshot above.
            GameMoney.GetInstance().SaveMoneyOnBegLevelAndSaveFile();
        }
    }

    public static void RestoreFromDestination2()
    {
        if (File.Exists(destination2))
        {
            File.Copy(destination2, destination, true);
        }
    }

    /// <summary>
    /// Only repaired parts change the hangar model; unrepaired parts are left as the scene has
    /// them.
    /// </summary>
    public static void InitTrains(Transform Angar)
    {
        foreach (Train train in questTrainsInfo.in_game)
        {
            foreach (TrainPart trainPart in train.parts_repaired)
            {
                Transform parentTP = Angar.Find(train.Name +"/" + trainPart.NameInternal);
                // Parts whose names start with RepairAdd show an added object, while the others
                // swap the bad model for the good one. Every path has to exist under the hangar,
                // or Find returns null and this throws.
                if (trainPart.NameInternal.StartsWith("RepairAdd"))
                {
                    parentTP.Find("Add").gameObject.SetActive(true);
                }
                else
                {
                    parentTP.Find("good").gameObject.SetActive(true);
                    parentTP.Find("bad").gameObject.SetActive(false);
                }
            }
        }
    }

    //return min 
    public static int GetminMoneyValue()
    {
        // Returns 10 until updateMinMoneyValue has stored a value.
        return PlayerPrefs.GetInt("MinMoneyValue", 10);  
    }

    // use on angar screen
    public static void updateMinMoneyValue()
    {
        if (questTrainsInfo == null)
        {
            return;
        }

        // Stays 999999 when no part qualifies, and the alert icon then needs more than 1000099
        // money.
        int val = 999999;

        foreach (Train train in questTrainsInfo.in_game)
        {
            foreach (TrainPart trainPart in train.parts_unrepaired)
            {
                if (trainPart.MinLevel > GameMoney.GetInstance().level) // Not available in quest
                {
                    continue;
                }
                // Keeps the lowest price among available parts that cost more than money minus
                // 100. For example, with 500 money and prices 300, 450 and 700, it picks 450.
                if (val > trainPart.Price && trainPart.Price > (GameMoney.GetInstance().GetMoney() - 100))      // send signal about fix if have more
                {
                    val = trainPart.Price;
                }
            }
        }

        PlayerPrefs.SetInt("MinMoneyValue", val);
    }
}
