/*
 * Event dungeon row whose ID, map index and difficulty are encrypted strings, decrypted with this
 * class's own key on every read. The setters are empty, so assigning these properties has no
 * effect and only the encrypted fields hold data.
 */
using UnityEngine;

[System.Serializable]
public class ResEventDungeon
{
    public static string key = "EVENT_DUNGEON_AES_KEY_PLACEHOLDER";

    public enum EDifficulty
    {
        None = 0,
        VeryEasy = 1,
        Easy = 2,
        Normal = 3,
        Hard = 4,
        VeryHard = 5,
        Diabolic = 6,
        /// <summary>
        /// Max is the same value as Diabolic (6), so a check up to Max includes Diabolic.
        /// </summary>
        Max = Diabolic,
    }

    public string encryptedEventID;
    public string EventID
    {
        get {
            return Utility.AES.AESDecrypt128(encryptedEventID, key);
        }
        set { }
    }

    public string encryptedMapIndex;
    public int MapIndex
    {
        get {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedMapIndex, key));
        }
        set { }
    }

    public string encryptedDifficulty;
    public int Difficulty
    {
        get {
            // Returned as an int, so it must be cast to compare with EDifficulty.
            return int.Parse(Utility.AES.AESDecrypt128(encryptedDifficulty, key));
        }
        set { }
    }

    public string Event_IconName;

    public string Event_Name;

    public string Evnet_Lobby_Music;
}
