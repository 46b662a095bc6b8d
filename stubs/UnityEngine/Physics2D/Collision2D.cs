// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // Physics is not simulated: the host builds a contact as Unity's physics would report it.
    public struct ContactPoint2D
    {
        private Vector2 m_Point;

        // Stand-in only: the world point where the two colliders touch.
        public ContactPoint2D(Vector2 point)
        {
            m_Point = point;
        }

        public Vector2 point { get { return m_Point; } }
    }

    // As Unity reports it to the receiving object: collider is the incoming one,
    // otherCollider is the receiving object's own collider.
    public class Collision2D
    {
        private ContactPoint2D[] m_Contacts;

        // Stand-in only: the host fills what Unity's physics would.
        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts;
        }

        public Collider2D collider { get; private set; }

        public Collider2D otherCollider { get; private set; }

        public Rigidbody2D rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody2D>() : null; } }

        public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.GetComponent<Rigidbody2D>() : null; } }

        public Vector2 relativeVelocity { get; private set; }

        public int contactCount { get { return m_Contacts.Length; } }

        public ContactPoint2D GetContact(int index)
        {
            return m_Contacts[index];
        }
    }
}
