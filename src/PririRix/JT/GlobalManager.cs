using UnityEngine;

namespace PririRix.JT
{
    /// <summary>
    /// Game comes first, so a new game is not already finished.
    /// </summary>
    public enum GameState
    {
        Game,
        Finish
    }

    /// <summary>
    /// Holds the game state. Finishing saves the current level as passed, which opens the next one
    /// in the menu.
    /// </summary>
    public class GlobalManager : MonoBehaviour
    {
        public static GlobalManager Instance;

        public GameState state;

        private void Awake()
        {
            Instance = this;
        }

        public void SetGameState(GameState state)
        {
            this.state = state;

            if (state == GameState.Finish)
            {
                DataManager dm = DataManager.instance;
                string[] levels = dm.allOpenedLevels;
                levels[dm.curLevel] = "1";
                dm.allOpenedLevels = levels;
            }
        }
    }
}
