using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lives across scenes: the menu's choices for the game scene, and the player's progress kept in
/// PlayerPrefs as rows of digit strings.
/// </summary>
public class DataManager : MonoBehaviour {

    public static DataManager instance;

    public int curLevel;
    public int curHard;
    public int curTankIndex;
    public int curFonIndex;
    public bool lvlWithRestar;

    EventSystem eventSystem;

    void Awake() {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void UpdateEventSystem() {
        eventSystem = EventSystem.current;
    }

    public bool touchesEnabled {
        get { return eventSystem.enabled; }
        set { eventSystem.enabled = value; }
    }

    // Tank 0 is opened from the start.
    public string[] allOpenedTanks {
        get { return Load("allOpenedTanks", "1," + Zeros(8)); }
        set { Save("allOpenedTanks", value); }
    }

    public string[] allOpenedLevels {
        get { return Load("allOpenedLevels", Zeros(30)); }
        set { Save("allOpenedLevels", value); }
    }

    public string[] allCupsLevels {
        get { return Load("allCupsLevels", Zeros(30)); }
    }

    public string[] allTanksStars {
        get { return Load("allTanksStars", Zeros(9)); }
    }

    public int mainTankLvl {
        get { return PlayerPrefs.GetInt("mainTankLvl", 1); }
    }

    public bool showRateUS {
        get { return PlayerPrefs.GetInt("showRateUS", 0) == 1; }
        set { PlayerPrefs.SetInt("showRateUS", value ? 1 : 0); }
    }

    public bool rateUsPressed {
        get { return PlayerPrefs.GetInt("rateUsPressed", 0) == 1; }
        set { PlayerPrefs.SetInt("rateUsPressed", value ? 1 : 0); }
    }

    // Zeros(3) is "0,0,0".
    static string Zeros(int count) {
        return string.Join(",", Enumerable.Repeat("0", count));
    }

    static string[] Load(string key, string defaultRow) {
        return PlayerPrefs.GetString(key, defaultRow).Split(',');
    }

    static void Save(string key, string[] row) {
        PlayerPrefs.SetString(key, string.Join(",", row));
    }
}
