/*
 * Moves a fired projectile along a fixed direction each physics step until its lifetime runs out,
 * then hands it back to TrashMan. StartFire must run before the first FixedUpdate, because it sets
 * the game, source, speed and tag that the later checks use. Player bullets are also despawned
 * once they travel more than 10 units in x from their source. While the game's bullet-returner
 * flag is on, a player bullet turns back once instead. Collisions cancel player and enemy bullets
 * against each other and let player bullets trigger finish stations.
 */
using UnityEngine;

namespace PririRix.JT
{
    public class BulletBehaviour : MonoBehaviour
    {
        private float currTime;

        private float lifetime;

        private Vector2 dir;

        private Rigidbody2D rb2d;

        private float speed;

        private MachineBehaviour source;

        private Transform tr;

        private GameBehaviour game;

        private bool bulletFlipped;

        /// <summary>
        /// Resets every per-shot value, so a pooled object reused from TrashMan starts with zero
        /// age and no flip. Setting the x scale to -dir.x mirrors the sprite so it faces its travel
        /// direction. The components are looked up only on the first use of an instance.
        /// </summary>
        public void StartFire(MachineBehaviour source, GameBehaviour game, Vector2 dir, float speed, float lifetime, string tag)
        {
            this.game = game;

            currTime = 0;
            this.lifetime = lifetime;
            this.dir = dir;
            this.speed = speed;
            gameObject.tag = tag;
            this.source = source;

            bulletFlipped = false;
            transform.localScale = new Vector3(-dir.x, 1, 1);

            if (rb2d == null)
            {
                rb2d = GetComponent<Rigidbody2D>();
            }

            if (tr == null)
            {
                tr = GetComponent<Transform>();
            }
        }

        private void FixedUpdate()
        {
            // Enemy bullets neither move nor age during a freeze. Player bullets keep flying.
            if (tag.Equals("EnemyBullet") && game.isGameFreeze)
            {
                return;
            }

            // Age is counted in physics steps: a lifetime of 2 with a fixedDeltaTime of 0.02 lasts
            // 100 steps.
            if (currTime < lifetime)
            {
                rb2d.MovePosition(rb2d.position + (dir * speed * Time.fixedDeltaTime));

                currTime += Time.fixedDeltaTime;

                if (currTime >= lifetime)
                {
                    TrashMan.despawn(this.gameObject);
                }
            }

            if (tag.Equals("PlayerBullet"))
            {
                if (Mathf.Abs(source.Tr.position.x - tr.position.x) > 10)
                {
                    // The first time the bullet passes 10 units with the returner active, it
                    // reverses and is pushed one unit back. A second pass, or any pass without the
                    // returner, despawns it.
                    if (game.isBulletReturner && !bulletFlipped)
                    {
                        bulletFlipped = true;
                        // Flips between 1 and -1. A direction of 1 becomes -1, and any other value
                        // becomes 1.
                        dir.x = dir.x == 1 ? -1 : 1;
                        transform.localScale = new Vector3(-dir.x, 1, 1);
                        rb2d.MovePosition(rb2d.position + dir);
                    }
                    else
                    {
                        TrashMan.despawn(this.gameObject);
                    }
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // A player bullet meeting an enemy bullet removes both. It leaves a short hit effect
            // at the enemy bullet's spot, returned to the pool after 1 second.
            if (gameObject.tag.Equals("PlayerBullet") && other.tag.Equals("EnemyBullet"))
            {
                GameObject hitting = TrashMan.spawn("SmallHitting", other.transform.position, other.transform.rotation);
                TrashMan.despawnAfterDelay(hitting, 1);
                TrashMan.despawn(this.gameObject);
                TrashMan.despawn(other.gameObject);
            }

            // A station reacts only while the player can see it and the game has not already
            // reached the Finish state.
            if (other.tag.Equals("FinishStation") && gameObject.tag.Equals("PlayerBullet") && game.Player.InCamera(other.transform.position) && GlobalManager.Instance.state != GameState.Finish)
            {
                other.GetComponent<Animator>().SetTrigger("Fire");
                game.Player.DestroyBaza(other.transform.position);
            }
        }
    }
}
