using System.Linq;
using PririRix.JT;
using UnityEngine;
using UnityEngine.Video;
using Xunit;
using static Scenes;

public class GameTests : Session {

    /// <summary>
    /// Only active pickups count as shown; a hidden pickup keeps its position but is left out.
    /// </summary>
    static Vector3[] Shown(string[] pickups) => pickups.Where(Active).Select(p => Find(p).transform.position).ToArray();

    /// <summary>
    /// Destruction is read from the animator's IsDestroy flag, not from whether the object is still
    /// active.
    /// </summary>
    static bool Destroyed(string enemy) => Of<Animator>(enemy).GetBool("IsDestroy");

    [Fact]
    public void FreezeBoomAndBladeRunOutOnTime() {
        GameBehaviour game = StartLevel(0);
        Host.Run(2);
        // Two seconds in, an enemy has fired; First throws if no active EnemyBullet exists yet.
        GameObject enemyBullet = Host.Objects.First(o => o.activeSelf && o.tag == "EnemyBullet");
        Vector3 bulletAt = enemyBullet.transform.position;
        // All three bonuses start in the same frame, so every time below is counted from this one
        // moment.
        game.BonusFreeze();
        game.PlayerTankBonusBoom();
        game.PlayerBlade();
        Host.Run(1);
        Assert.Equal(Vector2.zero, Of<Rigidbody2D>("Enemy1").velocity);
        Assert.Equal(0, Of<Animator>("Enemy1").speed);
        Assert.Equal(bulletAt, enemyBullet.transform.position);
        // RunUntil gives false when the condition never holds in time, so this asserts no
        // Enemy1Flash for 5 s while frozen.
        Assert.False(Host.RunUntil(() => Active("Enemy1Flash"), 5));

        // At 25.5 s after the bonuses the freeze is over and Enemy1 patrols at -2 again, still not
        // destroyed.
        Host.Run(24.5f);
        Assert.False(game.isGameFreeze);
        Assert.Equal(-2, Of<Rigidbody2D>("Enemy1").velocity.x);
        Assert.False(Destroyed("Enemy1"));

        // At 45.5 s Enemy1 and Enemy2 are destroyed but Enemy3 is not, and the blade is still up;
        // by 85.5 s it is gone.
        Host.Run(20);
        Assert.True(Destroyed("Enemy1") && Destroyed("Enemy2"));
        Assert.False(Destroyed("Enemy3"));
        Assert.True(Active("PlayerBladeCollider"));
        Host.Run(40);
        Assert.False(game.isPlayerBlade || Active("PlayerBladeCollider"));
    }

    [Fact]
    public void ShootStopperHoldsFireAndReturnerTurnsABulletOnce() {
        GameBehaviour game = StartLevel(0);
        Host.Run(2);
        game.ShootStopper();
        Host.Run(1);
        // No flash for 14 s after the stopper, then one by 16 s: the hold ends between those two
        // times.
        Assert.False(Host.RunUntil(() => Active("PlayerFlash"), 13));
        Assert.True(Host.RunUntil(() => Active("PlayerFlash"), 2));

        game.BulletReturner();
        GameObject bullet = PlayerBullet();
        float scale = bullet.transform.localScale.x;
        // A negated scale marks the turn; the bullet must still be active then and go inactive
        // later.
        Assert.True(Host.RunUntil(() => bullet.transform.localScale.x == -scale, 3));
        Assert.True(bullet.activeSelf);
        Assert.True(Host.RunUntil(() => !bullet.activeSelf, 3));
    }

    [Fact]
    public void PickupsAppearWhereTheRulesPutThemAndHide() {
        StartLevel(0);
        LevelController.instanse.positive_percent[0] = 100;
        LevelController.instanse.negative_percent[0] = 100;
        Host.Step();
        // A frame runs before the faked landing; the floor number comes out as 3 from Ground3.
        Find("Player").SendMessage("OnCollisionEnter2D", new Collision2D(Find("Ground3")));
        Assert.Equal(3, Of<PlayerBehaviour>("Player").groundLevel);

        Host.Run(5);
        Vector3 positive = Shown(PositivePickups).Single();
        // Timeline from the landing: a positive pickup at 5 s, a negative one at (3, 9) by 10 s,
        // the positive hidden by 25.5 s and the negative by 30.5 s.
        Assert.Contains(positive.y, new[] { 5f, 13f });
        Assert.InRange(Mathf.Abs(positive.x), 3, 15);
        Host.Run(5);
        Assert.Equal(new Vector3(3, 9), Shown(NegativePickups).Single());
        Host.Run(15.5f);
        Assert.Empty(Shown(PositivePickups));
        Assert.Single(Shown(NegativePickups));
        Host.Run(5);
        Assert.Empty(Shown(NegativePickups));
    }

    [Fact]
    public void PickupRulesHoldThemBack() {
        StartLevel(0);
        LevelController.instanse.positive_percent[0] = 0;
        LevelController.instanse.negative_percent[0] = 0;
        // With both chances at 0, nothing may appear in 12 s.
        Host.Run(12);
        Assert.Empty(Shown(PositivePickups).Concat(Shown(NegativePickups)));

        // StartLevel again resets the level, so the chances must be set anew.
        StartLevel(0);
        LevelController.instanse.positive_percent[0] = 100;
        LevelController.instanse.negative_percent[0] = 100;
        Host.Run(10.5f);
        Assert.Equal(5, Shown(PositivePickups).Single().y);
        Assert.Empty(Shown(NegativePickups));

        // Raising the floor to 15 changes what spawns: no positive pickup in the next 20 s, one
        // negative.
        Of<PlayerBehaviour>("Player").groundLevel = 15;
        Host.Run(20);
        Assert.Empty(Shown(PositivePickups));
        Assert.Single(Shown(NegativePickups));
    }

    [Fact]
    public void CutscenesEndTheLevel() {
        GameBehaviour game = StartLevel(0);
        Host.Run(1);
        game.ShowMult(5);
        Assert.True(Destroyed("Hunter"));
        Assert.False(Active("GameCanvas"));
        Assert.True(Of<VideoPlayer>("Zastavka").isPlaying);
        // The Zastavka video plays first; Mult5 follows about 2 s later, and the state changes
        // only after Mult5 ends.
        Host.Run(2.1f);
        Assert.True(Of<VideoPlayer>("Mult5").isPlaying);
        Assert.Equal(GameState.Game, GlobalManager.Instance.state);
        Host.Run(3);
        Assert.Equal(GameState.Finish, GlobalManager.Instance.state);
        Assert.True(Active("GameCanvas"));
        Assert.True(dm.showRateUS);

        game.ShowFinalMult();
        Assert.True(Of<VideoPlayer>("finalMult").isPlaying);
        Assert.False(Active("GameCanvas"));
        Host.Run(3.1f);
        Assert.True(Active("GameCanvas"));
    }

    [Fact]
    public void MachinesPatrolFlipAndTakeHits() {
        GameBehaviour game = StartLevel(0);
        Host.Run(0.9f);
        // Enemy1 stands still until about 1 s, then patrols left at 2.
        Assert.Equal(0, Of<Rigidbody2D>("Enemy1").velocity.x);
        Host.Run(0.2f);
        Assert.Equal(-2, Of<Rigidbody2D>("Enemy1").velocity.x);
        // Touching EndGround turns the enemy: velocity and scale.x both flip after one Step.
        Contact("Enemy1", Find("EndGround"));
        Host.Step();
        Assert.Equal(2, Of<Rigidbody2D>("Enemy1").velocity.x);
        Assert.Equal(-1, Find("Enemy1").transform.localScale.x);

        // Enemy3 has 3 health whatever the Inspector says.
        Contact("Enemy3", PlayerBullet());
        Contact("Enemy3", PlayerBullet());
        Assert.False(Destroyed("Enemy3"));
        Contact("Enemy3", PlayerBullet());
        Assert.True(Destroyed("Enemy3"));

        // With super shot on, one bullet destroys Enemy2.
        game.isPlayerSuperShot = true;
        Contact("Enemy2", PlayerBullet());
        Assert.True(Destroyed("Enemy2"));

        GameObject player = Find("Player");
        player.transform.position = new Vector3(0, 4);
        Contact("Hunter", player);
        Assert.False(Destroyed("Hunter"));
        game.isPlayerBlade = true;
        Contact("Hunter", player);
        Assert.True(Destroyed("Hunter"));
        // The blade is still on for this contact.
        player.transform.position = new Vector3(0, 4.5f);
        Contact("Enemy1", player);
        Assert.True(Destroyed("Enemy1"));
    }

    [Fact]
    public void JumpingEnemiesJumpAtLedges() {
        StartLevel(0);
        Host.Run(1.1f);
        Contact("EnemyLeaping", Find("EndGround"));
        // The first ledge gives a jump of 7 and counts it; a second ledge before landing gives
        // none.
        Assert.Equal(7, Of<Rigidbody2D>("EnemyLeaping").velocity.y);
        Assert.Equal(1, Of<Animator>("EnemyLeaping").GetInteger("CountJump"));
        Contact("EnemyLeaping", Find("EndGround"));
        Assert.Equal(0, Of<Rigidbody2D>("EnemyLeaping").velocity.y);
        Find("EnemyLeaping").SendMessage("OnCollisionEnter2D", new Collision2D(Find("Ground5")));
        // Landing on Ground5 sets floor 5 and clears the jump count, so the next ledge jumps
        // again.
        Assert.Equal(5, Of<EnemyBehaviour>("EnemyLeaping").groundLevel);
        Assert.Equal(0, Of<Animator>("EnemyLeaping").GetInteger("CountJump"));
        Contact("EnemyLeaping", Find("EndGround"));
        Assert.Equal(7, Of<Rigidbody2D>("EnemyLeaping").velocity.y);

        // The Hunter turns back from a player more than 2 floors away, and jumps across to one on
        // its own floor on the other side.
        PlayerBehaviour player = Of<PlayerBehaviour>("Player");
        float speed = Of<Rigidbody2D>("Hunter").velocity.x;
        Contact("Hunter", Find("EndGround"));
        Host.Step();
        Assert.Equal(-speed, Of<Rigidbody2D>("Hunter").velocity.x);
        player.groundLevel = 6;
        player.transform.position = new Vector3(5, 20);
        Find("Hunter").transform.position = new Vector3(-5, 20);
        Contact("Hunter", Find("EndGround"));
        Assert.Equal(7, Of<Rigidbody2D>("Hunter").velocity.y);
        Assert.Equal(0, Of<EnemyBehaviour>("Hunter").groundLevel);
    }

    [Fact]
    public void FinishStationOnCameraEndsTheLevel() {
        StartLevel(2);
        Host.Step();
        GameObject station = Find("FinishStation");
        // At x 500 the station is off camera, so a hit there must not end the level.
        station.transform.position = new Vector3(500, 0);
        PlayerBullet().SendMessage("OnTriggerEnter2D", station.GetComponent<Collider2D>());
        Assert.Equal(GameState.Game, GlobalManager.Instance.state);

        station.transform.position = Find("Player").transform.position;
        PlayerBullet().SendMessage("OnTriggerEnter2D", station.GetComponent<Collider2D>());
        Assert.True(station.GetComponent<Animator>().GetBool("Fire"));
        Assert.Equal(GameState.Finish, GlobalManager.Instance.state);
        // Finishing level 2 marks it as passed.
        Assert.Equal("1", dm.allOpenedLevels[2]);
    }

    [Fact]
    public void CameraFollowsByTheLerpRule() {
        StartLevel(0);
        Host.Run(2);
        Vector3 offset = new Vector3(1, 5, -10);
        Vector3 target = Find("Main Camera").transform.position - offset;
        for (int i = 0; i < 10; i++) {
            Host.Step();
            // The expected target repeats the camera's rule step by step: the same lerp with
            // factor 0.4 times fixedDeltaTime, taken after each Step.
            target = Vector3.Lerp(target, Find("Player").transform.position, 0.4f * Time.fixedDeltaTime);
        }
        Vector3 camera = Find("Main Camera").transform.position;
        Assert.Equal(target + offset, camera);
    }
}
