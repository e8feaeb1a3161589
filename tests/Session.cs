using PririRix.JT;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scenes as the start does: a fresh save, "Start" first, and "Game" through the menu.
/// </summary>
public abstract class Session {

    protected StartSceneCanvasController menu;

    protected Session() {
        PlayerPrefs.DeleteAll();
        MNRateUsPopup.shown = null;
        Scenes.Register();
    }

    protected static DataManager dm => DataManager.instance;

    protected void Launch() {
        menu = Scenes.Launch();
    }

    /// <summary>Plays up to the level; the game scene is built and has not run a frame yet.</summary>
    protected GameBehaviour StartLevel(int level) {
        Launch();
        if (level > 0) {
            string[] levels = dm.allOpenedLevels;
            levels[level - 1] = "1";
            dm.allOpenedLevels = levels;
        }
        Scenes.OpenLevels(menu);
        Scenes.Tap(() => menu.OpenLevelPressed(level));
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<GameBehaviour>() != null, 3));
        return Object.FindObjectOfType<GameBehaviour>();
    }

    protected static T Of<T>(string name) => Scenes.Find(name).GetComponent<T>();
}
