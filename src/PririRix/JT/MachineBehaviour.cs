/*
 * Shared base for moving, shooting machines. It caches its components, drives constant horizontal
 * motion in the facing direction, and runs a timed firing loop that takes bullets from the
 * TrashMan pool. Movement stays off for the first second after Start. Subclasses call Start and
 * FixedUpdate explicitly, set fireDelay and isDisableFire, and start FireCycle themselves, while
 * Flip, RandomExplosion and GetLevel serve their collision handling. groundLevel is public so
 * other machines can compare levels.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PririRix.JT
{
    public class MachineBehaviour : MonoBehaviour
    {
        [Header("Machine Properties")]
        [SerializeField]
        protected Transform rend;

        [SerializeField]
        protected Animator anim;

        [SerializeField]
        protected BoxCollider2D bodyTrigger;

        [SerializeField]
        protected BoxCollider2D bladeCollider;

        [SerializeField]
        protected BulletBehaviour bulletTemplate;

        [SerializeField]
        protected Transform fireSpawn;

        [SerializeField]
        protected GameObject fireStartExplosion;

        [SerializeField]
        protected GameObject sleeve;

        /// <summary>
        /// Level of the ground last stood on, as set by GetLevel.
        /// </summary>
        [SerializeField]
        public float groundLevel = 0f;

        protected GameBehaviour game;

        protected Rigidbody2D rb2d;

        protected Transform tr;

        [SerializeField]
        protected bool isFacingRight = false;

        protected List<BulletBehaviour> bulletsPool;

        protected bool isDisableFire;

        protected bool isDisableMoved;

        [SerializeField]
        protected int health;

        [SerializeField]
        protected float movedSpeed = 4f;

        [SerializeField]
        protected float bulletSpeed = 10f;

        /// <summary>
        /// Seconds between shot attempts in FireCycle.
        /// </summary>
        protected float fireDelay = 1f;

        /// <summary>
        /// Selects which pause flag FireCycle obeys: the game freeze for enemies, the shoot stopper
        /// otherwise.
        /// </summary>
        protected bool isEnemy = true;

        /// <summary>
        /// Null until Start has cached it.
        /// </summary>
        public Transform Tr
        {
            get
            {
                return tr;
            }
        }

        protected void Awake()
        {
            game = FindObjectOfType<GameBehaviour>();
        }

        protected void Start()
        {
            tr = GetComponent<Transform>();
            rb2d = GetComponent<Rigidbody2D>();

            

            // Flip mirrors the sprite and toggles the flag to false, so the flag is set back
            // afterwards; a true inspector value therefore starts the machine mirrored and moving
            // right.
            if(isFacingRight)
            {
                Flip();
                isFacingRight = true;
            }

           

            // Movement is held for one second by StartGame.
            isDisableMoved = true;
            StartCoroutine(StartGame());
        }

        IEnumerator StartGame()
        {
            yield return new WaitForSeconds(1f);
            isDisableMoved = false;
        }

        protected void Update()
        {

        }

        protected void FixedUpdate()
        {
            if (!isDisableMoved)
            {
                Vector2 velocity = rb2d.velocity;
                // Only x is driven, at movedSpeed toward the facing side; y stays with physics, so
                // gravity and jumps still work.
                velocity.x = (isFacingRight ? 1 : -1) * movedSpeed;
                rb2d.velocity = velocity;
            }

        }
               
        protected void Flip()
        {
            isFacingRight = !isFacingRight;

            Vector3 scale = rend.transform.localScale;
            scale.x *= -1f;
            rend.transform.localScale = scale;
            // Stopping here also clears vertical speed.
            rb2d.velocity = Vector2.zero;
        }

        protected void RandomExplosion()
        {
            // Integer Random.Range excludes the max, so this yields 0 or 1, and each value picks
            // one explosion prefab.
            int randomCountExplosion = Random.Range(0, 2);
            if (randomCountExplosion == 0)
            {
                GameObject explosion = TrashMan.spawn("MachineShotExplosion_1", tr.position, tr.rotation);
                TrashMan.despawnAfterDelay(explosion, 1);
            }
            else if (randomCountExplosion == 1)
            {
                GameObject explosion = TrashMan.spawn("MachineShotExplosion_2", tr.position, tr.rotation);
                TrashMan.despawnAfterDelay(explosion, 1);
            }
        }

        protected void GetLevel(float yPos)
        {
            // Ground height gives 4 units per level: y 4 gives 2, y 0 gives 1, and y -4 gives 0.
            groundLevel = yPos / 4f + 1;
        }

        protected int CheckLevel(float yPos)
        {
            return (int)(yPos / 4f + 1);
        }

        protected IEnumerator FireCycle(float delay)
        {


            // Waits the initial delay, then makes one shot attempt per fireDelay.
            yield return new WaitForSeconds(delay);

            while (true)
            {


                yield return new WaitForSeconds(fireDelay);


                // Skipped shots still wait a full fireDelay, so firing resumes on the loop's own
                // schedule.
                if (isEnemy && game.isGameFreeze)
                {
                    continue;
                }

                if (!isEnemy && game.isShootStopper)
                {
                    continue;
                }


                if (!isDisableFire)
                {
                    GameObject bullet = TrashMan.spawn(bulletTemplate.gameObject, fireSpawn.position, fireSpawn.rotation);
                    BulletBehaviour bulletBehaviour = bullet.GetComponent<BulletBehaviour>();
                    Vector2 direction = new Vector2(isFacingRight ? 1 : -1, 0f);

                    string bulletType = null;

                    // Tags other than Player and Enemy pass a null bullet type.
                    if (gameObject.tag.Equals("Player"))
                    {
                        bulletType = "PlayerBullet";

                        AudioManager.Instance.PlaySoundEffect(SoundEffects.Shot);
                    }
                    else if (gameObject.tag.Equals("Enemy"))
                    {
                        bulletType = "EnemyBullet";
                    }

                    bulletBehaviour.StartFire(this, game, direction, bulletSpeed, 5f, bulletType);

                    fireStartExplosion.gameObject.SetActive(true);
                    sleeve.gameObject.SetActive(true);
                    // The muzzle flash and sleeve show for 0.8 seconds; the null checks cover the
                    // machine being destroyed before the call runs.
                    DOVirtual.DelayedCall(0.8f, () =>
                    {
                        if(fireStartExplosion != null)
                        {
                            fireStartExplosion.gameObject.SetActive(false);
                        }

                        if(sleeve != null)
                        {
                            sleeve.gameObject.SetActive(false);
                        }
                        

                    });
                }
            }
        }
    }

}
