/*
 * Runs the start menu as a small state machine over viewState, where Next and Back move between
 * MAIN, HARD and LEVELS and each move plays a gates coroutine that swaps the visible node while
 * the gates are shut. Tank choice goes through OpenBonusView, which reads the opened-tank strings
 * in the shared DataManager, offers a purchase or a rewarded ad, and records the pick in
 * dm.curTankIndex. Purchases come back through the OnBuyIAP event, subscribed in OnEnable and
 * removed in OnDisable. Hardness and level buttons store dm.curHard and dm.curLevel, turn touches
 * off and call Next. From LEVELS, Next closes the gates, loads the Game scene in the background
 * and then activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PririRix.JT;

public class StartSceneCanvasController : MonoBehaviour {

    /// <summary>
    /// Only MAIN, HARD and LEVELS are assigned by this class; the tutorial screen is toggled by
    /// ShowTutorial and CloseTutorial without changing viewState.
    /// </summary>
    public enum ViewState {
        MAIN = 0,
        HARD = 1,
        LEVELS,
        TUTORIAL
    }

    DataManager dm;
    public ViewState viewState;
    [SerializeField] CameraShake shake;

    [Header("NODES")]
    [SerializeField] GameObject mainNode;
    [SerializeField] GameObject levelsNode;
    [SerializeField] GameObject hardnessNode;
    [SerializeField] GameObject avliabilityIndicator;

    [Space(10)]
    [Header("LEVELS")]
    [SerializeField] UILevel[] levels;
    [SerializeField] Sprite[] levelsSprites;

    [Space(10)]
    [Header("BONUS VIEW")]
    [SerializeField] GameObject dollarNode;
    [SerializeField] GameObject rewardedNode;
    [SerializeField] Image bonusViewImage;
    [SerializeField] GameObject bonusViewObj;
    [SerializeField] Sprite[] bonusViewSprites;
    [SerializeField] GameObject[] bonusViewBonuses;

    [SerializeField] Image[] starsNumbers;
    [SerializeField] RectTransform starsNumbersNode;
    [SerializeField] Sprite[] numbersSpr;

    /// <summary>
    /// Frame count of bonusViewSprites, refreshed on each OpenBonusView call.
    /// </summary>
    int bonusViewSpriteCount;
    /// <summary>
    /// Cleared by HideBonusView so AnimBonusViewRoutine stops at its next loop check and never
    /// reveals its bonus.
    /// </summary>
    public bool bonusViewInAnim;

    /// <summary>
    /// curViewIndex is the tank being inspected, while curSelectedIndex is the tank actually
    /// chosen; index 0 is the main tank and index n above 0 maps to paidTanks[n - 1].
    /// </summary>
    int curViewIndex;
    int curSelectedIndex;

    [Space(10)]
    [Header("HARDNESS")]
    [SerializeField] UINodeAnimScript[] hardnessAnim;

    [Space(10)]
    [Header("SCROLL")]
    [SerializeField] Image mainTank;
    [SerializeField] UINodeAnimScript[] paidTanks;
    [SerializeField] Sprite[] mainTankSprites;

    [SerializeField] HorizontalScroll tankScroll;

    [Space(10)]
    [Header("GATES")]
    [SerializeField] Image gates;
    [SerializeField] Sprite[] gatesSprites;

    [Space(10)]
    [Header("TUTORIAL")]
    [SerializeField] GameObject tutorialNode;
    [SerializeField] Image tutorialImage;
    [SerializeField] Sprite[] tutorialSprites;
    [SerializeField] GameObject restorePurchasesBtn;

    int tutorialStep;

    AsyncOperation sceneLoader;

    // Use this for initialization
    void Start() {
        dm = DataManager.instance;
        dm.UpdateEventSystem();

        UpdateScroll();

        dm.curFonIndex = 0;
        dm.curTankIndex = 0;
        dm.lvlWithRestar = false;

        // Every level button starts closed; UpdateLevels reopens the right ones only once the
        // gates have reached the LEVELS screen.
        for (int i = 0; i < levels.Length; i++) {
            levels[i].CloseLevel(levelsSprites[0]);
        }

        // Shown on each start while showRateUS holds, until a decline or rate choice sets
        // rateUsPressed.
        if (dm.showRateUS && !dm.rateUsPressed) {
            RateUS();
        }

        GameServicesIntegration.Instance.Authenticate();
    }

    void OnEnable() {
        IAPManager.Instance.OnBuyIAP += IAPManager_OnBuyIAP;
    }

    public void OnDisable() {
        // Removes the handler added in OnEnable, but only while IAPManager.IsNull is false.
        if (!IAPManager.IsNull)
            IAPManager.Instance.OnBuyIAP -= IAPManager_OnBuyIAP;
    }

    void UpdateScroll() {
        // mainTankSprites holds four frames per main-tank level, so level 1 uses indices 0 to 3
        // and level 3 starts at index 8; the first frame of each group is the still image.
        mainTank.sprite = mainTankSprites[(dm.mainTankLvl - 1) * 4];

        // The scroll starts on the main tank, so its star count is shown first.
        UPDTankStars(int.Parse(dm.allTanksStars[0]));
    }

    public void AnimTank() {
        // The main tank plays the four frames of its current level, while a paid tank plays its
        // own animation.
        if (curSelectedIndex == 0) {
            Sprite[] anim = new Sprite[] {
                mainTankSprites[(dm.mainTankLvl - 1) * 4],
                mainTankSprites[(dm.mainTankLvl - 1) * 4 + 1],
                mainTankSprites[(dm.mainTankLvl - 1) * 4 + 2],
                mainTankSprites[(dm.mainTankLvl - 1) * 4 + 3],
            };

            mainTank.GetComponent<UINodeAnimScript>().PlayAnimWithSprites(anim);
        } else {
            paidTanks[curSelectedIndex - 1].PlayAnim();
        }
    }

    /// <summary>
    /// From LEVELS the state stays the same and the next step is the Game scene. The delay is
    /// passed to the gates coroutine.
    /// </summary>
    public void Next(float delay) {
        if (viewState == ViewState.MAIN) {
            viewState = ViewState.HARD;
            StartCoroutine(CloseOpenGates(mainNode, hardnessNode, delay));
        } else if (viewState == ViewState.HARD) {
            viewState = ViewState.LEVELS;
            StartCoroutine(CloseOpenGates(hardnessNode, levelsNode, delay));
        } else if (viewState == ViewState.LEVELS) {
            StartCoroutine(CloseGatesToGame(delay));
        }
    }

    public void Back() {
        // Leaving LEVELS resets all hardness sprites so HARD shows no earlier choice. From MAIN
        // only the sound plays.
        if (viewState == ViewState.LEVELS) {
            ResetHardness();
            viewState = ViewState.HARD;
            StartCoroutine(CloseOpenGates(levelsNode, hardnessNode, 1.0f));
        } else if (viewState == ViewState.HARD) {
            viewState = ViewState.MAIN;
            StartCoroutine(CloseOpenGates(hardnessNode, mainNode, 1.0f));
        }

        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
    }

    public void PlayForRewadedAd() {
        // Hidden before the ad check, so it stays hidden even when no ad is ready.
        rewardedNode.SetActive(false);

        if (AdsManager.Instance.IsLoadedRewardedVideoAd) {
            AdsManager.Instance.ShowRewardedVideoAd((isCompleted) => {
                // Only a completed view selects the tank and moves on. The TANK_RWD_ key set here
                // keeps the ad button hidden for this tank in later OpenBonusView calls, but
                // allOpenedTanks is not changed.
                if (isCompleted) {
                    dm.curTankIndex = curViewIndex;
                    curSelectedIndex = curViewIndex;
                    Next(1.0f);
                    PlayerPrefs.SetInt("TANK_RWD_" + curViewIndex, 1);
                }
            });
        }
    }

    public void BuyTank() {
        // The ID ends in "0" followed by curViewIndex, so index 2 gives an ending of "_02".
        IAPManager.Instance.BuyProductID("ru.fenvero.jt_tank_" + "0" + curViewIndex.ToString());
    }

    /// <summary>
    /// The product string is not read. The tank marked as bought is whichever curViewIndex holds
    /// when the event fires.
    /// </summary>
    void IAPManager_OnBuyIAP(string obj) {
        string[] array = dm.allOpenedTanks;
        array[curViewIndex] = "1";
        dm.allOpenedTanks = array;

        dm.curTankIndex = curViewIndex;
        UpdateView();
        AudioManager.Instance.PlaySoundEffect(SoundEffects.BuyBtn);
    }

    public void RestorePurchases() {
        IAPManager.Instance.RestorePurchases();
    }

    /// <summary>
    /// Only the owned case changes anything; a tank whose entry is not "1" leaves the view as it
    /// was.
    /// </summary>
    void UpdateView() {
        if (dm.allOpenedTanks[curViewIndex] == "1") {
            avliabilityIndicator.SetActive(true);
            dollarNode.SetActive(false);
            curSelectedIndex = curViewIndex;
        }
    }

    public void OpenBonusView(int index) {
        curViewIndex = index;

        // Owned tanks are selected at once, and both the price and the ad buttons are hidden.
        if (int.Parse(dm.allOpenedTanks[index]) == 1) {
            avliabilityIndicator.SetActive(true);
            dm.curTankIndex = index;
            dollarNode.SetActive(false);
            rewardedNode.SetActive(false);
            curSelectedIndex = index;
        } else {
            avliabilityIndicator.SetActive(false);
            dollarNode.SetActive(true);

            // A tank already unlocked by an ad keeps its price button but never shows the ad
            // button again.
            if (PlayerPrefs.GetInt("TANK_RWD_" + curViewIndex, 0) == 1) {
                rewardedNode.SetActive(false);
            } else {
                if (AdsManager.Instance.IsLoadedRewardedVideoAd) {
                    rewardedNode.SetActive(true);
                } else {
                    // With no ad loaded, one is requested, and the button stays hidden until this
                    // view is opened again.
                    rewardedNode.SetActive(false);
                    AdsManager.Instance.RequestRewarded();
                }
            }
        }

        // The main tank at index 0 has no bonus panel; tank n plays the panel animation and
        // reveals bonusViewBonuses[n - 1]. With 6 frames the routine is given count 5 and shows
        // frames 1 to 5.
        if (index - 1 >= 0) {
            bonusViewSpriteCount = bonusViewSprites.Length;

            bonusViewObj.SetActive(true);
            bonusViewImage.sprite = bonusViewSprites[0];

            bonusViewInAnim = true;
            StartCoroutine(AnimBonusViewRoutine(index - 1, bonusViewSpriteCount - 1));
        }

        UPDTankStars(int.Parse(dm.allTanksStars[index]));
    }
    /// <summary>
    /// Writes the decimal digits of points lowest first into starsNumbers. For 27, digit 7 goes to
    /// slot 0, then 2 to slot 1, count ends at 2 and the node moves to x = -(40 + 20 * 2) = -80.
    /// The do-while shows a single 0 when points is 0.
    /// </summary>
    public void UPDTankStars(int points) {
        starsNumbers[0].gameObject.SetActive(false);
        starsNumbers[1].gameObject.SetActive(false);
        starsNumbers[2].gameObject.SetActive(false);
        starsNumbers[3].gameObject.SetActive(false);

        int tempPoints = points;
        int count = 0;
        do {
            int number = tempPoints % 10;
            tempPoints /= 10;
            starsNumbers[count].gameObject.SetActive(true);
            starsNumbers[count].sprite = numbersSpr[number];
            starsNumbers[count].SetNativeSize();
            count++;
        } while (tempPoints > 0);

        starsNumbersNode.anchoredPosition = new Vector2(-(40 + 20 * count), 90);
    }

    public void HideBonusView() {
        bonusViewInAnim = false;
        for (int i = 0; i < bonusViewBonuses.Length; i++) {
            bonusViewBonuses[i].SetActive(false);
        }
        bonusViewObj.SetActive(false);
    }

    /// <summary>
    /// Advances one frame every 0.05 s and enables the bonus object on the final frame. A count of
    /// 0 shows nothing, and clearing bonusViewInAnim stops it early.
    /// </summary>
    IEnumerator AnimBonusViewRoutine(int index, int count) {
        int i = 0;
        while (i < count && bonusViewInAnim) {
            i++;

            bonusViewImage.sprite = bonusViewSprites[i];

            if (i >= count)
                bonusViewBonuses[index].SetActive(true);

            yield return new WaitForSeconds(0.05f);
        }
    }

    public void TurnOffTouches() {
        dm.touchesEnabled = false;
    }

    void UpdateLevels() {
        for (int i = 0; i < dm.allOpenedLevels.Length; i++) {
            // Level 0 is always open. Any other level opens if its own entry is not "0", or if the
            // level before it is above 0, as OpenLevelPressed accepts it.
            if (i == 0) {
                levels[i].OpenLevel(levelsSprites, int.Parse(dm.allOpenedLevels[i]), dm.allCupsLevels[i]);
            } else if (dm.allOpenedLevels[i] != "0") {
                levels[i].OpenLevel(levelsSprites, int.Parse(dm.allOpenedLevels[i]), dm.allCupsLevels[i]);
            } else if (int.Parse(dm.allOpenedLevels[i - 1]) > 0) {
                levels[i].OpenLevel(levelsSprites, int.Parse(dm.allOpenedLevels[i]), dm.allCupsLevels[i]);
            } else {
                levels[i].CloseLevel(levelsSprites[0]);
            }
        }
    }

    /// <summary>
    /// Uses the same rule as UpdateLevels. For index 0 the check short-circuits before reading
    /// allOpenedLevels[index - 1], so it never reads index -1.
    /// </summary>
    public void OpenLevelPressed(int index) {
        int isLevelOpen = int.Parse(dm.allOpenedLevels[index]);

        if (isLevelOpen > 0 || index == 0 || int.Parse(dm.allOpenedLevels[index - 1]) > 0) {
            dm.touchesEnabled = false;
            dm.curLevel = index;
            // A zero delay starts closing the gates toward the Game scene at once.
            Next(0.0f);
        }

        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
    }

    public void SetHardness(int hard) {
        dm.touchesEnabled = false;
        dm.curHard = hard;

        // The component is enabled before PlayAnim is called. ResetHardness resets entries 0 to 3,
        // so hard is expected in that range.
        hardnessAnim[hard].enabled = true;
        hardnessAnim[hard].PlayAnim();

        Next(1.0f);

        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
    }

    void ResetHardness() {
        hardnessAnim[0].ResetSpr();
        hardnessAnim[1].ResetSpr();
        hardnessAnim[2].ResetSpr();
        hardnessAnim[3].ResetSpr();
    }

    public void OpenHardness() {
        dm.touchesEnabled = false;

        Next(1.0f);

        // Plays the selected tank and scrolls to it, so the chosen tank is in view when returning
        // to MAIN.
        AnimTank();

        tankScroll.ScrollToIndex(curSelectedIndex);

        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
    }

    /// <summary>
    /// Waits out the delay, closes the gates one sprite every 0.08 s, swaps the nodes while closed,
    /// holds for 0.5 s and reopens in reverse. With 5 gate sprites both closing and opening take
    /// four steps, or 0.32 s. Touches are turned back on here, which undoes the lock set by the
    /// menu buttons.
    /// </summary>
    IEnumerator CloseOpenGates(GameObject fromNode, GameObject toNode, float delay) {
        yield return new WaitForSeconds(delay / 2);
        yield return new WaitForSeconds(delay / 2);

        AudioManager.Instance.PlaySoundEffect(SoundEffects.Gates);

        gates.gameObject.SetActive(true);
        gates.sprite = gatesSprites[0];
        int i = 0;
        while (i < gatesSprites.Length - 1) {
            i++;
            gates.sprite = gatesSprites[i];
            yield return new WaitForSeconds(0.08f);
        }

        fromNode.SetActive(false);
        toNode.SetActive(true);

        dm.touchesEnabled = true;

        yield return new WaitForSeconds(0.5f);

        while (i > 0) {
            i--;
            gates.sprite = gatesSprites[i];
            yield return new WaitForSeconds(0.08f);
        }

        // viewState was changed before this coroutine started, so this sees the target screen, and
        // the levels refresh only after the gates are open.
        if (viewState == ViewState.LEVELS) {
            UpdateLevels();
        }

        gates.gameObject.SetActive(false);
    }

    IEnumerator CloseGatesToGame(float delay) {
        yield return new WaitForSeconds(delay);

        gates.gameObject.SetActive(true);
        gates.sprite = gatesSprites[0];
        int i = 0;
        while (i < gatesSprites.Length - 1) {
            i++;
            gates.sprite = gatesSprites[i];
            yield return new WaitForSeconds(0.08f);
        }

        // Activation is held back so the scene loads behind the closed gates; sceneLoader is only
        // assigned here, so StartGame depends on this point having been reached.
        sceneLoader = SceneManager.LoadSceneAsync("Game");
        sceneLoader.allowSceneActivation = false;

        yield return new WaitForSeconds(0.5f);

        StartGame();
    }

    public void StartGame() {
        sceneLoader.allowSceneActivation = true;
    }

    public void ShowTutorial() {
        mainNode.SetActive(false);
        tutorialNode.SetActive(true);
        tutorialStep = 0;
        tutorialImage.sprite = tutorialSprites[tutorialStep];
        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
    }

    public void CloseTutorial() {
        mainNode.SetActive(true);
        tutorialNode.SetActive(false);
        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
    }

    public void NextTutorial() {
        AudioManager.Instance.PlaySoundEffect(SoundEffects.SelectBtn);
        tutorialStep++;
        // After the last sprite, the next press closes the tutorial. ShowTutorial starts again at
        // step 0.
        if (tutorialStep > tutorialSprites.Length - 1) {
            CloseTutorial();
            return;
        }

        tutorialImage.sprite = tutorialSprites[tutorialStep];
    }

    void RateUS() {
        MNRateUsPopup popup = new MNRateUsPopup("RATE US", "Rate this game if you like it!", "Rate Us", "No, Thanks", "Later");
        popup.SetAppleId("https://itunes.apple.com/app/idYOUR_APPLE_APP_ID");
        popup.SetAndroidAppUrl("market://details?id=YOUR_ANDROID_APP_ID");

        // Declining or rating sets rateUsPressed, which stops Start from showing the popup again.
        // Remind and dismiss leave it unset, so the popup can come back on a later start.
        popup.AddDeclineListener(delegate () {
            dm.rateUsPressed = true;
        });

        popup.AddRemindListener(delegate () {

        });

        popup.AddRateUsListener(delegate () {
            dm.rateUsPressed = true;
        });

        popup.AddDismissListener(delegate () {

        });

        popup.Show();
    }

}
