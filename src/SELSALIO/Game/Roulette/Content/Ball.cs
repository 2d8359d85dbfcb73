/*
 * Holds a roulette ball at its starting pose and launches it with a physics push. Start records
 * the pose, and each Fire resets to that pose before pushing, so every launch begins from the same
 * spot.
 */
using UnityEngine;

namespace SELSALIO.Game.Roulette.Content {
    public class Ball : MonoBehaviour
    {
        private Vector3 m_startPosition;
        private Quaternion m_startRotation;

        void Start()
        {
            m_startPosition = this.transform.position;
            m_startRotation = this.transform.rotation;
            if(this.GetComponent<Rigidbody>() != null)
                this.GetComponent<Rigidbody>().isKinematic = true;
            // When Wheel.isFatal is set, the physics components are removed and Fire returns
            // early, so the ball stays where it was placed.
            if (Wheel.isFatal)
            {
                if(GetComponent<Rigidbody>() != null)
                    Destroy(GetComponent<Rigidbody>());
                if(GetComponent<SphereCollider>() != null)
                    Destroy(GetComponent<SphereCollider>());
            }
        }
        
        public void startPositionAndRotationSet()
        {
            this.transform.position = m_startPosition;
            this.transform.rotation = m_startRotation;
        }

        public void Fire(float speed)
        {
            Debug.LogWarning("Ball::Fire speed=" + speed);
            if (Wheel.isFatal)
                return;
            this.GetComponent<Rigidbody>().isKinematic = false;
            // Velocities are cleared and the pose is reset before the force is applied, so motion
            // left from the last spin does not add to the new launch.
            this.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            this.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
            startPositionAndRotationSet();
            this.GetComponent<Rigidbody>().AddForce(this.transform.forward * speed);
        }
    }
}
