// Stand-in for Unity's 2D physics: bodies fall under gravity and come to rest on the box collider under them.
// No more physics than the game needs.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Holds vertical speed only: bodies here just fall and land on colliders below them,
        /// whereas Unity's Rigidbody2D has a Vector2 velocity and full 2D collisions.
        /// </summary>
        internal float velocity;
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector3 half => Vector3.Scale(transform.lossyScale, size) * 0.5f;
    }

    public static class Physics2D
    {
        private const float Gravity = 9.81f;

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return Engine.SceneComponents(false).OfType<BoxCollider2D>().FirstOrDefault(c => c.enabled
                && System.Math.Abs(point.x - c.transform.position.x) <= c.half.x
                && System.Math.Abs(point.y - c.transform.position.y) <= c.half.y);
        }

        /// <summary>
        /// Lower bodies move first, so a stack settles from the bottom up.
        /// </summary>
        internal static void Step(IEnumerable<Rigidbody2D> bodies, List<BoxCollider2D> colliders, float dt)
        {
            foreach (Rigidbody2D body in bodies.OrderBy(b => b.transform.position.y).ToList())
            {
                BoxCollider2D box = body.GetComponent<BoxCollider2D>();
                Vector3 p = body.transform.position;
                float bottom = p.y - box.half.y, floor = float.MinValue;
                foreach (BoxCollider2D c in colliders.Where(c => c != box && c.enabled))
                {
                    Vector3 q = c.transform.position;
                    float top = q.y + c.half.y;
                    if (System.Math.Abs(q.x - p.x) < c.half.x + box.half.x - 0.01f && top <= bottom + 0.001f && top > floor)
                    {
                        floor = top;
                    }
                }
                body.velocity -= Gravity * dt;
                p.y += body.velocity * dt;
                if (p.y - box.half.y <= floor)
                {
                    p.y = floor + box.half.y;
                    body.velocity = 0f;
                }
                body.transform.position = p;
            }
        }
    }
}
