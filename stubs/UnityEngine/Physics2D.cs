// Stand-in for Unity's 2D colliders. There is no physics: the device stand-in sends the trigger
// enter between a dragged object and its target (see Device). Not Unity's code.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(100f, 100f);
    }


    public class CircleCollider2D : Collider2D { }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(100f, 100f);
    }

    public class PolygonCollider2D : Collider2D { }

    public class Rigidbody2D : Component { }
}
