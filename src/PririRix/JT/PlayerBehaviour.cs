using UnityEngine;

namespace PririRix.JT
{
    /// <summary>
    /// The player's tank, of the type picked in the menu. It patrols and fires on its own, records
    /// the floor it lands on, and ends the level when its bullet sets the finish station on fire.
    /// </summary>
    public class PlayerBehaviour : MachineBehaviour
    {
        public enum TankType
        {
            A, B, C, D, E, F, G, H, I
        }

        public TankType tankType;

        protected new void Start()
        {
            base.Start();

            isEnemy = false;
            // The menu stores the picked tank as an index, one per TankType.
            tankType = (TankType)DataManager.instance.curTankIndex;

            StartCoroutine(FireCycle(0f));
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag.Equals("Ground"))
            {
                GetLevel(collision.gameObject.transform.position.y);
            }
        }

        public void TurnOffBlade()
        {
            bladeCollider.gameObject.SetActive(false);
            bladeCollider.enabled = false;
        }

        public bool InCamera(Vector3 position)
        {
            Vector3 viewport = Camera.main.WorldToViewportPoint(position);
            return viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
        }

        public void DestroyBaza(Vector3 position)
        {
            GameObject explosion = TrashMan.spawn("MachineShotExplosion_1", position, Quaternion.identity);
            TrashMan.despawnAfterDelay(explosion, 1);

            // Holds fire so that the burning station is not hit again.
            isDisableFire = true;

            // Only levels 1, 5, 17 and 25 have a stage cutscene, and the last level has the final
            // one. The cutscenes reach Finish by themselves.
            DataManager dm = DataManager.instance;
            int number = dm.curLevel + 1;
            if (number == 1 || number == 5 || number == 17 || number == 25)
            {
                game.ShowMult(number);
            }
            else if (number == dm.allOpenedLevels.Length)
            {
                game.ShowFinalMult();
            }
            else
            {
                GlobalManager.Instance.SetGameState(GameState.Finish);
            }
        }
    }
}
