/*
 * Coordinates one level's bonus systems and its cutscene videos. Start reads the positive and
 * negative spawn chances from LevelController arrays, indexed by DataManager's current level.
 * Update then runs two independent cycles: a wait countdown triggers a placement attempt, and a
 * display countdown hides the pickups again. Timed effects set public flags such as isGameFreeze
 * and isBulletReturner, which other behaviours read. Each flag is cleared by a coroutine.
 * Cutscenes chain through VideoPlayer end callbacks: ShowMult plays an intro, the intro's end
 * picks a clip, and the end of a clip restores the canvas and sets the Finish state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace PririRix.JT
{
    public class GameBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Read for its ground level, x position and tank type when choosing where and which bonus
        /// to place.
        /// </summary>
        [SerializeField]
        private PlayerBehaviour player;

        [Space(10)]
        [SerializeField]
        private GameObject PlayerBladeBonus;
        [SerializeField]
        private GameObject GameFreezeBonus;
        [SerializeField]
        private GameObject BonusUpBonus;
        [SerializeField]
        private GameObject BoomBonus;

        [SerializeField]
        private GameObject BulletReturnerBonus;
        [SerializeField]
        private GameObject FrogTankBonus;
        [SerializeField]
        private GameObject ShootStopperBonus;
        [SerializeField]
        private GameObject FuelMinusBonus;

        [SerializeField]
        private VideoPlayer finalMult;
        [SerializeField]
        private VideoPlayer Mult1;
        [SerializeField]
        private VideoPlayer Mult5;
        [SerializeField]
        private VideoPlayer Mult17;
        [SerializeField]
        private VideoPlayer Mult25;
        [SerializeField]
        private VideoPlayer Zastavka;

        [SerializeField]
        private GameObject gameCanvas;

        [Space(10)]
        [SerializeField]
        private int NegativeBonusChance;
        [SerializeField]
        private int PositiveBonusChance;

        /// <summary>
        /// Remaining seconds a placed pickup stays shown. At 0 or below, no pickup of that kind is
        /// being timed.
        /// </summary>
        private float NegativeBonusTime;
        private float PositiveBonusTime;
        /// <summary>
        /// Seconds until the next placement attempt. The first negative try comes at 10 s and the
        /// first positive try at 5 s.
        /// </summary>
        private float NegativeBonusWaitTime = 10f;
        private float PositiveBonusWaitTime = 5f;

        public bool isGameFreeze;
        /// <summary>
        /// Number of freeze timers still running, so overlapping freezes end only when the last one
        /// does.
        /// </summary>
        private int freezeCount;
        public bool isBulletReturner;
        public bool isFrogTank;
        public bool isShootStopper;

        public bool isPlayerBlade;

        public bool isPlayerSuperShot;
        public bool isPlayerSuperBoom;

        public PlayerBehaviour Player
        {
            get
            {
                return player;
            }
        }

        /// <summary>
        /// Raised with true when a freeze starts and with false when the last freeze ends.
        /// </summary>
        public event System.Action<bool> OnFreezeActive;
        public event System.Action<bool> OnBoomActive;
        public event System.Action OnDestroyAllMachines;

        private LevelController lvlController;
        private DataManager dm;
        
        private void Start()
        {
            lvlController = LevelController.instanse;
            dm = DataManager.instance;
            // Throws if curLevel is outside either array.
            PositiveBonusChance = lvlController.positive_percent[dm.curLevel];
            NegativeBonusChance = lvlController.negative_percent[dm.curLevel];
        }

        /// <summary>
        /// All five story clips share one completion handler. The intro clip instead chains to the
        /// clip choice. The null checks let scenes leave some players unassigned.
        /// </summary>
        private void OnEnable()
        {
            if (finalMult != null)
            {
                finalMult.loopPointReached += VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult1 != null)
            {
                Mult1.loopPointReached += VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult5 != null)
            {
                Mult5.loopPointReached += VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult17 != null)
            {
                Mult17.loopPointReached += VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult25 != null)
            {
                Mult25.loopPointReached += VideoPlayer_OnCompeletedFinalMult;
            }
            if (Zastavka != null)
            {
                Zastavka.loopPointReached += ShowMultAfterZastavka;
            }
        }

        /// <summary>
        /// Mirrors OnEnable, so re-enabling the object does not add the same handler twice.
        /// </summary>
        private void OnDisable()
        {
            if (finalMult != null)
            {
                finalMult.loopPointReached -= VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult1 != null)
            {
                Mult1.loopPointReached -= VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult5 != null)
            {
                Mult5.loopPointReached -= VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult17 != null)
            {
                Mult17.loopPointReached -= VideoPlayer_OnCompeletedFinalMult;
            }
            if (Mult25 != null)
            {
                Mult25.loopPointReached -= VideoPlayer_OnCompeletedFinalMult;
            }
            if (Zastavka != null)
            {
                Zastavka.loopPointReached -= ShowMultAfterZastavka;
            }
        }

        /// <summary>
        /// Applies the boom 50 s after the call, not at once.
        /// </summary>
        public void PlayerTankBonusBoom()
        {
            StartCoroutine(PlayerTankBonusBoomRoutine());
        }

        private IEnumerator PlayerTankBonusBoomRoutine()
        {
            yield return new WaitForSeconds(50f);
            BonusBoom();
        }

        public void PlayerTankBonusFreeze()
        {
            StartCoroutine(PlayerTankBonusFreezeRoutine());
        }

        private IEnumerator PlayerTankBonusFreezeRoutine()
        {
            yield return new WaitForSeconds(50f);
            BonusFreeze();
        }

        public void BonusFreeze()
        {
            isGameFreeze = true;
            freezeCount++;
            OnFreezeActive?.Invoke(isGameFreeze);

            StartCoroutine(BonusFreezeRoutine());
        }

        private IEnumerator BonusFreezeRoutine()
        {
            // A second freeze started during a first one runs its own timer. Only the last timer
            // to end clears the flag.
            yield return new WaitForSeconds(30f);
            if (--freezeCount > 0)
            {
                yield break;
            }
            isGameFreeze = false;
            OnFreezeActive?.Invoke(isGameFreeze);
        }

        /// <summary>
        /// Unlike the freeze, these calls don't stack. Each call starts its own 15-s timer, and the
        /// earliest running one clears the flag.
        /// </summary>
        public void BulletReturner()
        {
            isBulletReturner = true;

            StartCoroutine(BulletReturnerRoutine());
        }

        private IEnumerator BulletReturnerRoutine()
        {
            yield return new WaitForSeconds(15f);
            isBulletReturner = false;
        }

        public void FrogTank()
        {
            isFrogTank = true;

            StartCoroutine(FrogTankRoutine());
        }

        private IEnumerator FrogTankRoutine()
        {
            yield return new WaitForSeconds(15f);
            isFrogTank = false;
        }

        public void ShootStopper()
        {
            isShootStopper = true;

            StartCoroutine(ShootStopperRoutine());
        }

        private IEnumerator ShootStopperRoutine()
        {
            yield return new WaitForSeconds(15f);
            isShootStopper = false;
        }

        public void PlayerBlade()
        {
            isPlayerBlade = true;

            StartCoroutine(PlayerBladeRoutine());
        }

        /// <summary>
        /// Besides clearing the flag, tells the player to remove the blade when the 90 s end.
        /// </summary>
        private IEnumerator PlayerBladeRoutine()
        {
            yield return new WaitForSeconds(90f);
            isPlayerBlade = false;
            player.TurnOffBlade();
        }

        /// <summary>
        /// Only raises the event. Listeners decide what the boom does.
        /// </summary>
        public void BonusBoom()
        {
            OnBoomActive?.Invoke(true);
        }

        /// <summary>
        /// Spawns at most one of four hazard pickups. The y position is the player's current ground
        /// level, and x is 3 units on the side of the origin away from the player: a player at x =
        /// 5 gets -3, and a player at x ≤ 0 gets 3. A hazard whose effect is already running counts
        /// as a failure. Fuel minus, index 3, is never blocked this way. No hazard ever appears on
        /// ground level 1.
        /// </summary>
        private void TryToPlaceNegativeBonus()
        {
            // Range(1, 101) gives 1..100, so a chance of 30 succeeds 30 times in 100, a chance of
            // 0 never and a chance of 100 always.
            bool isPossible = Random.Range(1, 101) <= NegativeBonusChance;

            if (isPossible)
            {
                // The world Y of the ground level: level n sits at (n-1)*4+1, so level 3 gives 9.
                float yPos = (player.groundLevel - 1) * 4f + 1f;
                float xPos = 3 * (player.transform.position.x > 0 ? -1 : 1);

                // The integer overload excludes its upper bound, so this picks 0, 1, 2 or 3.
                int index = Random.Range(0, 4);

                if (player.groundLevel == 1)
                {
                    index = -1;
                    isPossible = false;
                }

                if (index == 0 && isBulletReturner)
                {
                    index = -1;
                    isPossible = false;
                }
                else if (index == 1 && isFrogTank)
                {
                    index = -1;
                    isPossible = false;
                }
                else if (index == 2 && isShootStopper)
                {
                    index = -1;
                    isPossible = false;
                }

                if (index == 0)
                {
                    BulletReturnerBonus.SetActive(true);
                    BulletReturnerBonus.transform.position = new Vector3(xPos, yPos, 0);
                }
                else if (index == 1)
                {
                    FrogTankBonus.SetActive(true);
                    FrogTankBonus.transform.position = new Vector3(xPos, yPos, 0);
                }
                else if (index == 2)
                {
                    ShootStopperBonus.SetActive(true);
                    ShootStopperBonus.transform.position = new Vector3(xPos, yPos, 0);
                }
                else if (index == 3)
                {
                    FuelMinusBonus.SetActive(true);
                    FuelMinusBonus.transform.position = new Vector3(xPos, yPos, 0);
                }

                // On success the pickup is shown for 20 s and the next attempt comes 25 s later,
                // so there is a 5-s gap with nothing shown.
                NegativeBonusTime = 20;
                NegativeBonusWaitTime = 25;
            }

            if (!isPossible)
            {
                // A failed roll or a blocked pick retries after 5 s without showing anything.
                NegativeBonusTime = 0f;
                NegativeBonusWaitTime = 5;
            }
        }

        /// <summary>
        /// Hides all four hazards at once, whichever one was placed.
        /// </summary>
        private void DeactivateNegativeBonus()
        {
            BulletReturnerBonus.SetActive(false);
            FrogTankBonus.SetActive(false);
            ShootStopperBonus.SetActive(false);
            FuelMinusBonus.SetActive(false);
        }

        /// <summary>
        /// Places one of four helpful pickups one ground level above or below the player. At 3 to
        /// 15 units left or right of the origin, the side is random. Before placing, the pick is
        /// checked against running effects, the player's tank type and the top ground level. Any
        /// conflict turns the attempt into a 5-s retry rather than a different pick.
        /// </summary>
        private void TryToPlacePositiveBonus()
        {
            bool isPossible = Random.Range(1, 101) <= PositiveBonusChance;

            if (isPossible)
            {
                // On level 1 the offset is always +1, giving y = 5. On level 3 it is randomly -1
                // or +1, giving 5 or 13. The clamp keeps the result between 1 and 60.
                float yPos = Mathf.Clamp((player.groundLevel - 1 + (player.groundLevel > 1 ? Random.Range(0, 2) * 2 - 1 : 1)) * 4f + 1f, 1f, 60f);
                float xPos = Random.Range(3, 16) * (Random.Range(0, 2) * 2 - 1);

                int index = Random.Range(0, 4);

                // From level index 19 on, only the blade can be picked. It is then still subject
                // to the blade and tank-type checks below.
                if (dm.curLevel >= 19)
                {
                    index = 0;
                }

                if (index == 0 && isPlayerBlade)
                {
                    index = -1;
                    isPossible = false;
                }
                else if (index == 1 && isGameFreeze)
                {
                    index = -1;
                    isPossible = false;
                }

                // Tank type filters: the bonus-up only for A, no blade for C or F, no freeze for F
                // or I, and no boom for D.
                if (player.tankType != PlayerBehaviour.TankType.A && index == 2)
                {
                    index = -1;
                    isPossible = false;
                }

                if (player.tankType == PlayerBehaviour.TankType.C && index == 0)
                {
                    index = -1;
                    isPossible = false;
                }

                if (player.tankType == PlayerBehaviour.TankType.F && index == 0)
                {
                    index = -1;
                    isPossible = false;
                }

                if (player.tankType == PlayerBehaviour.TankType.F && index == 1)
                {
                    index = -1;
                    isPossible = false;
                }
                if (player.tankType == PlayerBehaviour.TankType.I && index == 1)
                {
                    index = -1;
                    isPossible = false;
                }
                if (player.tankType == PlayerBehaviour.TankType.D && index == 3)
                {
                    index = -1;
                    isPossible = false;
                }

                // Ground level 15 never receives a positive pickup.
                if (player.groundLevel == 15)
                {
                    index = -1;
                    isPossible = false;
                }

                if (index == 0)
                {
                    PlayerBladeBonus.SetActive(true);
                    PlayerBladeBonus.transform.position = new Vector3(xPos, yPos, 0);
                }
                else if (index == 1)
                {
                    GameFreezeBonus.SetActive(true);
                    GameFreezeBonus.transform.position = new Vector3(xPos, yPos, 0);
                }
                else if (index == 2)
                {
                    BonusUpBonus.SetActive(true);
                    BonusUpBonus.transform.position = new Vector3(xPos, yPos, 0);
                }
                else if (index == 3)
                {
                    BoomBonus.SetActive(true);
                    BoomBonus.transform.position = new Vector3(xPos, yPos, 0);
                }

                // Same 20-s display and 25-s wait as the hazards.
                PositiveBonusTime = 20;
                PositiveBonusWaitTime = 25;
            }

            if (!isPossible)
            {
                PositiveBonusTime = 0f;
                PositiveBonusWaitTime = 5;
            }
        }

        private void DeactivatePositiveBonus()
        {
            PlayerBladeBonus.SetActive(false);
            GameFreezeBonus.SetActive(false);
            BonusUpBonus.SetActive(false);
            BoomBonus.SetActive(false);
        }

        /// <summary>
        /// The four countdowns run on scaled frame time and only while they are above zero.
        /// Placement and deactivation therefore fire exactly once each time a countdown crosses
        /// zero.
        /// </summary>
        private void Update()
        {
            if (NegativeBonusWaitTime > 0)
            {
                NegativeBonusWaitTime -= Time.deltaTime;
                if (NegativeBonusWaitTime <= 0)
                {
                    TryToPlaceNegativeBonus();
                }
            }

            if (PositiveBonusWaitTime > 0)
            {
                PositiveBonusWaitTime -= Time.deltaTime;
                if (PositiveBonusWaitTime <= 0)
                {
                    TryToPlacePositiveBonus();
                }
            }

            if (NegativeBonusTime > 0)
            {
                NegativeBonusTime -= Time.deltaTime;
                if (NegativeBonusTime <= 0)
                {
                    DeactivateNegativeBonus();
                }
            }

            if (PositiveBonusTime > 0)
            {
                PositiveBonusTime -= Time.deltaTime;
                if (PositiveBonusTime <= 0)
                {
                    DeactivatePositiveBonus();
                }
            }
        }

        /// <summary>
        /// Clears the field through OnDestroyAllMachines, hides the gameplay canvas, silences game
        /// audio and plays the final clip. The clip's own audio follows the global mute setting.
        /// Its end is handled by the shared completion handler.
        /// </summary>
        public void ShowFinalMult()
        {
            OnDestroyAllMachines?.Invoke();

            gameCanvas.gameObject.SetActive(false);

            AudioManager.Instance.SetActiveSoundEffectsAndMusic(false);

            finalMult.Play();
            finalMult.GetComponent<AudioSource>().mute = AudioManager.Instance.IsSoundMute;
        }

        private int curMult;

        /// <summary>
        /// Same setup as ShowFinalMult, but it plays the intro clip first. The index is kept so the
        /// intro's end can choose the follow-up clip.
        /// </summary>
        public void ShowMult(int ind)
        {
            OnDestroyAllMachines?.Invoke();

            gameCanvas.gameObject.SetActive(false);

            curMult = ind;

            AudioManager.Instance.SetActiveSoundEffectsAndMusic(false);

            Zastavka.Play();
            Zastavka.GetComponent<AudioSource>().mute = AudioManager.Instance.IsSoundMute;
        }

        /// <summary>
        /// Only indices 1, 5, 17 and 25 have a clip. Any other value plays nothing after the intro.
        /// </summary>
        private void ShowMultAfterZastavka(VideoPlayer source)
        {
            if (curMult == 1)
            {
                AudioManager.Instance.SetActiveSoundEffectsAndMusic(false);
                Mult1.Play();
                Mult1.GetComponent<AudioSource>().mute = AudioManager.Instance.IsSoundMute;
            }
            else if (curMult == 5)
            {
                AudioManager.Instance.SetActiveSoundEffectsAndMusic(false);
                Mult5.Play();
                Mult5.GetComponent<AudioSource>().mute = AudioManager.Instance.IsSoundMute;
            }
            else if (curMult == 17)
            {
                AudioManager.Instance.SetActiveSoundEffectsAndMusic(false);
                Mult17.Play();
                Mult17.GetComponent<AudioSource>().mute = AudioManager.Instance.IsSoundMute;
            }
            else if (curMult == 25)
            {
                AudioManager.Instance.SetActiveSoundEffectsAndMusic(false);
                Mult25.Play();
                Mult25.GetComponent<AudioSource>().mute = AudioManager.Instance.IsSoundMute;
            }
        }

        private void VideoPlayer_OnCompeletedFinalMult(VideoPlayer source)
        {
            StartCoroutine(CompeletedFinalMult());
        }

        /// <summary>
        /// Runs at the end of the frame in which a clip finished. It then sets the rating-prompt
        /// flag, shows the canvas again and moves the global state to Finish.
        /// </summary>
        private IEnumerator CompeletedFinalMult()
        {
            yield return new WaitForEndOfFrame();
            dm.showRateUS = true;

            gameCanvas.gameObject.SetActive(true);

            GlobalManager.Instance.SetGameState(GameState.Finish);
        }
    }
}
