using UnityEngine;

namespace PririRix.JT
{
    /// <summary>
    /// The per-level pickup chances in percent, one per level, as the Inspector sets them.
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        public static LevelController instanse;

        public int[] positive_percent = { 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50 };

        public int[] negative_percent = { 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 };

        private void Awake()
        {
            instanse = this;
        }
    }
}
