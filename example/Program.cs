// The start: plays one session on the engine stand-in and prints what the code did, read back from
// the objects.
using System;
using System.Linq;
using PririRix.JT;
using UnityEngine;
using static Scenes;

static class Program {

    static void Say(string line) => Console.WriteLine("> " + line);

    static void Main() {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Register();

        Say("1. Launch Start");
        StartSceneCanvasController menu = Launch();
        DataManager dm = DataManager.instance;
        Say($"viewState {menu.viewState}, rate-us popup shown: {MNRateUsPopup.shown != null}");

        Say("2. Tutorial");
        Tap(menu.ShowTutorial);
        while (Active("TutorialNode")) {
            Say($"tutorial picture {Sprite("TutorialImage")}");
            Tap(menu.NextTutorial);
        }
        Say($"tutorial closed, main node active: {Active("MainNode")}");

        Say("3. Tank 3");
        Tap(() => menu.OpenBonusView(3));
        Say($"indicator {Active("AvailabilityIndicator")}, buy offer {Active("DollarNode")}, ad offer {Active("RewardedNode")}, ad loaded {AdsManager.Instance.IsLoadedRewardedVideoAd}");
        Tap(menu.BuyTank);
        Say($"tank 3 opened: {dm.allOpenedTanks[3]}");
        Tap(() => menu.OpenBonusView(3));
        Host.Run(0.5f);
        Say($"ad offer {Active("RewardedNode")}, bonus frame {Sprite("BonusViewImage")}, bonus icon shown {Active("Bonus3")}");
        Tap(menu.PlayForRewadedAd);
        Say($"curTankIndex {dm.curTankIndex}, TANK_RWD_3 {PlayerPrefs.GetInt("TANK_RWD_3")}, viewState {menu.viewState}");
        Host.Run(3);
        Say($"hardness node active: {Active("HardnessNode")}, main node active: {Active("MainNode")}");

        Say("4. Back, then OpenHardness and SetHardness");
        Tap(menu.Back);
        Host.Run(3);
        Say($"viewState {menu.viewState}, main node active: {Active("MainNode")}");
        Tap(menu.OpenHardness);
        Host.Run(0.5f);
        Say($"SetHardness(1) while the gates move reached the menu: {Tap(() => menu.SetHardness(1))}, viewState {menu.viewState}");
        Host.Run(2.5f);
        Tap(() => menu.SetHardness(1));
        Host.Run(3);
        Say($"curHard {dm.curHard}, viewState {menu.viewState}, levels node active: {Active("LevelsNode")}");
        Say($"levels 0 to 2: {Sprite("Level0")}, {Sprite("Level1")}, {Sprite("Level2")}");

        Say("5. Levels");
        Tap(() => menu.OpenLevelPressed(5));
        Say($"closed level 5: curLevel {dm.curLevel}, touches on {dm.touchesEnabled}");
        Tap(() => menu.OpenLevelPressed(0));
        Host.RunUntil(() => GlobalManager.Instance != null, 5);
        Say($"Game loaded: {GlobalManager.Instance != null}, state {GlobalManager.Instance.state}");

        Say("6. Game");
        GameBehaviour game = UnityEngine.Object.FindObjectOfType<GameBehaviour>();
        EnemyBehaviour[] enemies = Enum.GetNames<EnemyType>().Select(n => Find(n).GetComponent<EnemyBehaviour>()).ToArray();
        Host.Step();
        Say($"player tankType {game.Player.tankType}");
        Host.Run(12);
        foreach (string pickup in PositivePickups.Concat(NegativePickups)) {
            if (Active(pickup)) {
                Say($"pickup {pickup} shown at {Find(pickup).transform.position}");
            }
        }
        foreach (EnemyBehaviour enemy in enemies) {
            Say($"{enemy.gameObject.name} at {enemy.transform.position}, velocity {enemy.GetComponent<Rigidbody2D>().velocity}, health {Get(enemy, "health")}");
        }

        Contact("Enemy1", Find("EndGround"));
        Host.Step();
        Say($"Enemy1 at a ledge turns: velocity {enemies[0].GetComponent<Rigidbody2D>().velocity}");

        Say("7. A player bullet hits Enemy1, then BonusFreeze");
        GameObject bullet = PlayerBullet();
        Contact("Enemy1", bullet);
        Say($"Enemy1 health {Get(enemies[0], "health")}, IsDestroy {enemies[0].GetComponent<Animator>().GetBool("IsDestroy")}, bullet active {bullet.activeSelf}");
        game.BonusFreeze();
        Host.Run(1);
        Say($"frozen: Enemy2 velocity {enemies[1].GetComponent<Rigidbody2D>().velocity}, animator speed {enemies[1].GetComponent<Animator>().speed}");
        Host.Run(30);
        Say($"after 30 s: isGameFreeze {game.isGameFreeze}, Enemy2 velocity {enemies[1].GetComponent<Rigidbody2D>().velocity}");

        Say("8. A player bullet meets the finish station");
        GameObject station = Find("FinishStation");
        station.transform.position = game.Player.transform.position;
        bullet = PlayerBullet();
        Say($"station on camera: {game.Player.InCamera(station.transform.position)}");
        bullet.SendMessage("OnTriggerEnter2D", station.GetComponent<Collider2D>());
        Say($"station Fire {station.GetComponent<Animator>().GetBool("Fire")}, intro playing {Find("Zastavka").GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying}, canvas shown {Active("GameCanvas")}, enemies destroyed {enemies.Count(e => e.GetComponent<Animator>().GetBool("IsDestroy"))}");
        Host.Run(2.5f);
        Say($"Mult1 playing {Find("Mult1").GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying}, state {GlobalManager.Instance.state}");
        Host.RunUntil(() => GlobalManager.Instance.state == GameState.Finish, 5);
        Say($"state {GlobalManager.Instance.state}, canvas shown {Active("GameCanvas")}, showRateUS {dm.showRateUS}, level 0 saved: {dm.allOpenedLevels[0]}");

        Say("9. Next launch");
        menu = Launch();
        dm = DataManager.instance;
        Say($"rate-us popup shown: {MNRateUsPopup.shown != null}");
        MNRateUsPopup.shown.PressDecline();
        Say($"declined: rateUsPressed {dm.rateUsPressed}");
        OpenLevels(menu);
        Say($"levels 0 to 2: {Sprite("Level0")}, {Sprite("Level1")}, {Sprite("Level2")}");
    }
}
