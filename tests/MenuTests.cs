using System;
using System.IO;
using System.Linq;
using PririRix.JT;
using UnityEngine;
using Xunit;
using static Scenes;

public class MenuTests : Session {

    [Fact]
    public void MenuStepsSwapNodesBehindTheGates() {
        Launch();
        // The view state changes at once, but MainNode stays until the transition runs.
        Tap(menu.OpenHardness);
        Assert.Equal(StartSceneCanvasController.ViewState.HARD, menu.viewState);
        Assert.True(Active("MainNode"));
        Host.Run(0.5f);
        // Taps during the transition are refused, and Tap then gives false.
        Assert.False(Tap(() => menu.SetHardness(2)));
        Host.Run(1);
        Assert.False(Active("MainNode"));
        Assert.True(Active("HardnessNode"));
        Host.Run(2);
        Assert.Equal("MainTank3", Sprite("MainTank"));
        Assert.Equal("Hardness1_0", Sprite("Hardness1"));

        // Choosing hardness 1 leads to LEVELS and sets that button's sprite to Hardness1_2.
        Tap(() => menu.SetHardness(1));
        Host.Run(3);
        Assert.Equal(StartSceneCanvasController.ViewState.LEVELS, menu.viewState);
        Assert.True(Active("LevelsNode"));
        Assert.Equal("Hardness1_2", Sprite("Hardness1"));

        // Back restores the button sprite at once; the node swap follows within 3 s.
        Tap(menu.Back);
        Assert.Equal("Hardness1_0", Sprite("Hardness1"));
        Host.Run(3);
        Assert.True(Active("HardnessNode"));
        Tap(menu.Back);
        Host.Run(3);
        Assert.Equal(StartSceneCanvasController.ViewState.MAIN, menu.viewState);
        Assert.True(Active("MainNode"));
    }

    [Fact]
    public void LevelListOpensTheLevelAfterAPassedOne() {
        Launch();
        // Only level 0 is passed; Level1 still shows LevelClosed until the list is opened and its
        // sprites refresh.
        dm.allOpenedLevels = new[] { "1" }.Concat(Enumerable.Repeat("0", 29)).ToArray();
        Assert.Equal("LevelClosed", Sprite("Level1"));
        OpenLevels(menu);
        Assert.Equal(new[] { "LevelPassed", "LevelOpen", "LevelClosed" }, new[] { Sprite("Level0"), Sprite("Level1"), Sprite("Level2") });

        // Level 2 is closed, so the tap changes neither the level nor the touch state.
        Tap(() => menu.OpenLevelPressed(2));
        Assert.Equal(0, dm.curLevel);
        Assert.True(dm.touchesEnabled);
        Tap(() => menu.OpenLevelPressed(1));
        Assert.Equal(1, dm.curLevel);
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<PririRix.JT.GameBehaviour>() != null, 3));
        // The same DataManager lives on after the game scene loads.
        Assert.Same(dm, DataManager.instance);
    }

    [Fact]
    public void TankViewShowsOffersBonusAndStars() {
        // Tank 2 has 305 stars; the digits show lowest first, and a three-digit count shifts them
        // to x -100.
        PlayerPrefs.SetString("allTanksStars", "0,0,305,0,0,0,0,0,0");
        Launch();
        // Tank 0 is owned, so only the availability indicator shows, with no buy or ad offer.
        Tap(() => menu.OpenBonusView(0));
        Assert.True(Active("AvailabilityIndicator"));
        Assert.False(Active("DollarNode") || Active("RewardedNode") || Active("BonusView"));

        Tap(() => menu.OpenBonusView(2));
        Tap(() => menu.OpenBonusView(2));
        Assert.False(Active("AvailabilityIndicator"));
        Assert.True(Active("DollarNode") && Active("RewardedNode") && Active("BonusView"));
        Assert.False(Active("Bonus2"));
        // Bonus2 appears only after half a second, with the image for index 2 named BonusView3.
        Host.Run(0.5f);
        Assert.Equal("BonusView3", Sprite("BonusViewImage"));
        Assert.True(Active("Bonus2"));

        Assert.Equal(new[] { "Digit5", "Digit0", "Digit3" }, Enumerable.Range(0, 3).Select(i => Sprite("StarDigit" + i)));
        Assert.False(Active("StarDigit3"));
        Assert.Equal(-100, Find("StarDigits").GetComponent<RectTransform>().anchoredPosition.x);

        Tap(menu.HideBonusView);
        Assert.False(Active("BonusView") || Active("Bonus2"));
    }

    [Fact]
    public void BuyingOpensTheTankOnlyWhenPaid() {
        Launch();
        Tap(() => menu.OpenBonusView(4));
        // BuyTank alone opens nothing; only the paid purchase report does, and the relaunch checks
        // that it was saved.
        Tap(menu.BuyTank);
        Assert.Equal("0", dm.allOpenedTanks[4]);

        IAPManager.Instance.ReportPaidPurchase("ru.fenvero.jt_tank_04");
        Assert.Equal(4, dm.curTankIndex);
        Assert.True(Active("AvailabilityIndicator"));
        Assert.False(Active("DollarNode"));
        Launch();
        Assert.Equal("1", dm.allOpenedTanks[4]);
    }

    [Fact]
    public void RewardedAdPicksTheTankWithoutOpeningIt() {
        Launch();
        Tap(() => menu.OpenBonusView(3));
        Tap(() => menu.OpenBonusView(3));
        // The ad picks tank 3 and records it in TANK_RWD_3 but leaves it unopened, then moves to
        // the hardness view.
        Tap(menu.PlayForRewadedAd);
        Assert.Equal(3, dm.curTankIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("TANK_RWD_3"));
        Assert.Equal("0", dm.allOpenedTanks[3]);
        Assert.Equal(StartSceneCanvasController.ViewState.HARD, menu.viewState);

        Tap(() => menu.OpenBonusView(3));
        Assert.False(Active("RewardedNode"));
        Host.Run(3);
        Tap(() => menu.SetHardness(0));
        Host.Run(3);
        Tap(() => menu.OpenLevelPressed(0));
        Host.Run(2);
        // One Step after loading lets the player script set its tank type before it is read.
        Host.Step();
        Assert.Equal(PlayerBehaviour.TankType.D, UnityEngine.Object.FindObjectOfType<PlayerBehaviour>().tankType);
    }

    [Fact]
    public void TutorialClosesPastTheLastPicture() {
        Launch();
        Tap(menu.ShowTutorial);
        Assert.False(Active("MainNode"));
        // Pictures count from 0: after two taps Tutorial2 shows, and the third tap closes the
        // tutorial.
        Tap(menu.NextTutorial);
        Tap(menu.NextTutorial);
        Assert.Equal("Tutorial2", Sprite("TutorialImage"));
        Tap(menu.NextTutorial);
        Assert.False(Active("TutorialNode"));
        Assert.True(Active("MainNode"));
    }

    [Fact]
    public void RateUsShowsUntilDeclinedAndSignInRunsAtStart() {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // The console is captured only around Launch to catch the sign-in line, then restored for
        // the rest of the test.
        Console.SetOut(log);
        Launch();
        Console.SetOut(console);
        Assert.Contains("signed out", log.ToString());
        Assert.Null(MNRateUsPopup.shown);

        dm.showRateUS = true;
        Launch();
        // Remind keeps the popup for the next launch; only Decline stops it and sets
        // rateUsPressed.
        MNRateUsPopup.shown.PressRemind();
        Launch();
        MNRateUsPopup.shown.PressDecline();
        Assert.True(dm.rateUsPressed);
        Launch();
        Assert.Null(MNRateUsPopup.shown);
    }
}
