/*
 * Drives one enemy on top of the shared machine movement and firing. Start picks health and speed
 * by enemy type and launches the firing loop. FixedUpdate freezes or resumes physics and decides
 * when firing is off. Trigger and collision callbacks apply hits, turn the enemy at edges and
 * walls, and make leaping and hunter types jump. Ground contact sets groundLevel and a jump resets
 * it to 0, so the hunter compares its level with the player's only while standing. Every kill path
 * goes through SetDestroy.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

namespace PririRix.JT
{
    public class EnemyBehaviour : MachineBehaviour
    {
        /// <summary>
        /// Switched off while the body rises, so leaping and hunter types don't register ground on
        /// the way up.
        /// </summary>
        [Header("Enemy Properties")]
        [SerializeField]
        private CircleCollider2D groundCheckCollider;
        
        [SerializeField]
        private EnemyType enemyType;

        [SerializeField]
        private PlayerBehaviour player;

        /// <summary>
        /// Set by GasStation triggers and cleared by the first jump toward the player or by
        /// SetDestroy. While it is true, the hunter checks every physics step whether to jump.
        /// </summary>
        private bool hunterCanJump;
        /// <summary>
        /// Spawn offset of the jump dust. Jump scales it by 0.5 when facing right and by -1 when
        /// facing left, giving x offsets of 0.45 or -0.9.
        /// </summary>
        private Vector3 jumpOffsetExplosion = new Vector3(0.9f , 0f , 0f);

        /// <summary>
        /// Lets a leaping enemy jump only once per landing. It is cleared when the enemy jumps from
        /// an edge and restored on ground contact.
        /// </summary>
        private bool enemyCanJump = true;

        // Use this for initialization
        protected new void Start()
        {
            // Must run first, because base Start caches tr and rb2d, which the EnemyLeaping case
            // and the firing loop use.
            base.Start();

            // Set before the loop starts, so even the first shot waits 1.5 seconds after the zero
            // initial delay.
            fireDelay = 1.5f;
           
            StartCoroutine(FireCycle(0f));


            // These values override the inspector's health and movedSpeed; unmatched types keep
            // the inspector values.
            switch (enemyType)
            {
                case EnemyType.Enemy1:
                    health = 1;
                    movedSpeed = 2;
                    break;

                case EnemyType.Enemy2:
                    health = 2;
                    movedSpeed = 2;
                    break;

                case EnemyType.Enemy3:
                    health = 3;
                    movedSpeed = 1;
                    break;

                case EnemyType.EnemyLeaping:
                    // Only this type is switched to a dynamic body here, so gravity pulls it back
                    // down after its edge jumps.
                    rb2d.bodyType = RigidbodyType2D.Dynamic;
                    health = 3;
                    movedSpeed = 5;
                    break;

                case EnemyType.Hunter:
                    health = 2;
                    movedSpeed = 4;
                    // Hunter decisions read this player's groundLevel and position; other types
                    // keep the inspector reference.
                    player = FindObjectOfType<PlayerBehaviour>();
                    break;
                default:
                    break;
            }


        }

        private void OnEnable()
        {
            // game is already set here because Awake runs before OnEnable on the same object.
            game.OnBoomActive += DestroyOnBoom;
            game.OnDestroyAllMachines += Game_OnDestroyAllMachines;
        }

        private void OnDisable()
        {
            // game may already be gone when the scene is torn down, so the handlers are removed
            // only if it still exists.
            if(game != null )
            {
                game.OnBoomActive -= DestroyOnBoom;
                game.OnDestroyAllMachines -= Game_OnDestroyAllMachines;
            }
           
        }

        private void DestroyOnBoom(bool boom)
        {
            if(boom)
            {
                // The boom destroys only enemies within 10 units vertically of the player; a false
                // flag does nothing.
                if (Mathf.Abs(tr.position.y - game.Player.transform.position.y) < 10)
                {
                    SetDestroy();
                } 
            }
           
        }
        // Update is called once per frame
        protected new void Update()
        {
            base.Update();
        }

        protected new void FixedUpdate()
        {

            // While frozen, the body is made kinematic and stopped, and the early return skips the
            // base movement and the firing check.
            if (game.isGameFreeze)
            {
                rb2d.isKinematic = true;

                // Dead enemies keep animating, so their destruction animation still plays during a
                // freeze.
                if (health > 0)
                {
                    anim.speed = 0;
                }

                rb2d.velocity = Vector3.zero;

                return;
            }

            
            anim.speed = 1;
            base.FixedUpdate();
            // Firing stops when the player is more than 15 units away horizontally or 12
            // vertically, or when this enemy is dead; FireCycle reads this flag.
            isDisableFire = Mathf.Abs(game.Player.Tr.position.x - tr.position.x) > 15f || health == 0 || Mathf.Abs(game.Player.Tr.position.y - tr.position.y) > 12f;
            
            if (enemyType == EnemyType.EnemyLeaping || enemyType == EnemyType.Hunter)
            {
                rb2d.isKinematic = false;


                // Rising faster than 0.2 disables the ground check; it is enabled again once the
                // jump peaks or the body falls.
                if (rb2d.velocity.y > 0.2f )
                {
                    groundCheckCollider.enabled = false;
                }
                else
                {
                    groundCheckCollider.enabled = true;
                }
                

            }

            // Runs every physics step until HunterChooseJumpToPlayer triggers a jump, which clears
            // the flag.
            if(enemyType == EnemyType.Hunter && hunterCanJump )
            {
                HunterChooseJumpToPlayer();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag.Equals("PlayerBullet"))
            {
                RandomExplosion();

                TrashMan.despawn(other.gameObject);

                // A super shot kills outright; otherwise each bullet removes one point, so Enemy3
                // needs three hits.
                if (game.isPlayerSuperShot)
                {
                    health = 0;
                }
                else
                {
                    health--;
                }
                
                

                if (health <= 0)
                {
                    SetDestroy();


                    AudioManager.Instance.PlaySoundEffect(SoundEffects.Kill);

                }

                else
                {
                    AudioManager.Instance.PlaySoundEffect(SoundEffects.HitIn);
                }

            }

            else if (other.tag.Equals("Player"))
            {
                // The enemy dies when it is at least 0.4 units below the player, for example y 1
                // against player y 1.5, or when it is above the player while the blade is active.
                // Other touches do nothing here.
                if (tr.position.y <= other.transform.position.y - 0.4f || (tr.position.y > other.transform.position.y && game.isPlayerBlade))
                {
                    RandomExplosion();
                    SetDestroy();

                    AudioManager.Instance.PlaySoundEffect(SoundEffects.Kill);
                    AudioManager.Instance.PlaySoundEffect(SoundEffects.Blading);
                }

            }

            else if (other.tag.Equals("EndGround"))
            {

                if (enemyType == EnemyType.Hunter)
                {
                    // Jump zeroes groundLevel, so an airborne hunter ignores edges until a landing
                    // sets its level again.
                    if(groundLevel != 0f)
                    {
                        HunterChooseAction();
                    }
                }
                else if (enemyType == EnemyType.EnemyLeaping && enemyCanJump)
                {
                    // Clearing the flag first means repeated edge triggers during the same jump
                    // can't start another jump.
                    enemyCanJump = false;
                    Jump(7, 1);
                }
                else
                {
                    Flip();
                }


            }

            else if (other.tag.Equals("GasStation"))
            {
                // Applies to every type, but only a Hunter reads hunterCanJump.
                hunterCanJump = true;
                Flip();
            }

            else if (other.tag.Equals("Enemy"))
            {

                // Leaping and hunter types keep going past other enemies instead of turning.
                if (enemyType != EnemyType.Hunter && enemyType != EnemyType.EnemyLeaping)
                {
                    Flip();
                }

            }

            else if (other.tag.Equals("PlayerBlade"))
            {
                RandomExplosion();
                SetDestroy();

                AudioManager.Instance.PlaySoundEffect(SoundEffects.Kill);
                AudioManager.Instance.PlaySoundEffect(SoundEffects.Blading);
            }

            
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag.Equals("Ground"))
            {
                if(enemyType == EnemyType.EnemyLeaping || enemyType == EnemyType.Hunter)
                {
                    enemyCanJump = true;
                    // The level comes from the ground object's y; for example, ground at y 8 gives
                    // level 3.
                    GetLevel(collision.gameObject.transform.position.y);
                    anim.SetInteger("CountJump" , 0);
                }
            }
        }

        private void SetDestroy()
        {
            anim.speed = 1;
            anim.SetBool("IsDestroy", true);
            // Disabling the body trigger stops further hits, so a dead enemy isn't killed twice;
            // health 0 also turns off firing in FixedUpdate.
            bodyTrigger.enabled = false;
            health = 0;
            isDisableMoved = true;
            rb2d.velocity = Vector2.zero;
            hunterCanJump = false;

            // Not every machine has a blade, so it is checked for null.
            if (bladeCollider != null)
            {
                bladeCollider.gameObject.SetActive(false);
                bladeCollider.enabled = false;
            }
        }

        private void Jump(float force , int countJump)
        {
            // Zero marks the enemy as airborne until OnCollisionEnter2D sets a level on landing.
            groundLevel = 0f;
            // Keeps the horizontal speed and replaces the vertical speed. Force is 7 for single
            // jumps and 10 for the climb in HunterChooseAction.
            rb2d.velocity = new Vector2(rb2d.velocity.x , force);
            anim.SetInteger("CountJump" , countJump);
            GameObject explosion = TrashMan.spawn("JumpExplosion" ,  ( tr.position + jumpOffsetExplosion * (isFacingRight ? 0.5f : -1f)) , tr.rotation);
            TrashMan.despawnAfterDelay(explosion , 1f);
        }

        private void HunterChooseAction()
        {
            // When the levels are more than two apart, for example 5 against 2, the hunter just
            // turns at the edge.
            if(Mathf.Abs(groundLevel - player.groundLevel) > 2 )
            {
                Flip();
            }
            else if(groundLevel - player.groundLevel == 0)
            {
                if(transform.position.x < 0f)
                {
                    if(player.transform.position.x < 0f)
                    {
                        Flip();
                    }
                    else if(player.transform.position.x > 0f)
                    {
                        Jump(7, 1);
                    }
                }
                else if(transform.position.x > 0f)
                {
                    if(player.transform.position.x < 0f)
                    {
                        Jump(7, 1);
                    }
                }
                
            }
            else if (groundLevel - player.groundLevel < 0f && groundLevel > 0)
            {
                Jump(10, 2);
            }
        }

        private void Game_OnDestroyAllMachines()
        {
            SetDestroy();
        }

        private void HunterChooseJumpToPlayer()
        {
            // Acts only when the player is exactly one level above; for example, hunter level 2
            // and player level 3 give 2 - 3 + 1 = 0.
            if(groundLevel - player.groundLevel + 1 == 0f )
            {
                if (isFacingRight)
                {
                    // The signed gap toward the facing side must be under 4, which a player behind
                    // the hunter also meets. The jump clears hunterCanJump, so it happens once per
                    // gas station.
                    if(player.transform.position.x - transform.position.x < 4)
                    {
                        hunterCanJump = false;
                        Jump(7, 1);
                    }
                }
                else
                {
                    if(transform.position.x - player.transform.position.x < 4)
                    {
                        hunterCanJump = false;
                        Jump(7, 1);
                    }
                }
            }
        }
    }

}
