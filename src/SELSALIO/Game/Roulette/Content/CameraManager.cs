using UnityEngine;

namespace SELSALIO.Game.Roulette.Content
{
    /// <summary>
    /// Sits on the table camera and glides it to the wheel while the ball spins and back over the
    /// layout for betting. getInstance is null until Start has run; the last started one wins.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        private static CameraManager m_instance;

        public Transform m_betView;
        public Transform m_spinView;
        public float m_duration = 1.0f;

        private Transform m_target;
        private Vector3 m_fromPosition;
        private Vector3 m_fromAngles;
        private float m_time;

        void Start()
        {
            m_instance = this;
        }

        public static CameraManager getInstance()
        {
            return m_instance;
        }

        public void Spin()
        {
            moveTo(m_spinView);
        }

        public void Bet()
        {
            moveTo(m_betView);
        }

        protected void moveTo(Transform target)
        {
            if (target == null)
                return;
            m_target = target;
            m_fromPosition = transform.position;
            m_fromAngles = transform.eulerAngles;
            m_time = 0;
        }

        void Update()
        {
            if (m_target == null)
                return;
            m_time += Time.deltaTime;
            float t = (m_duration > 0) ? Mathf.Clamp01(m_time / m_duration) : 1f;
            Vector3 to = m_target.eulerAngles;
            transform.position = Vector3.Lerp(m_fromPosition, m_target.position, t);
            transform.eulerAngles = new Vector3(angle(m_fromAngles.x, to.x, t), angle(m_fromAngles.y, to.y, t), angle(m_fromAngles.z, to.z, t));
            if (t >= 1f)
                m_target = null;
        }

        // Turns the short way round: from 350 to 10 degrees passes 0.
        protected static float angle(float from, float to, float t)
        {
            float d = ((to - from) % 360f + 540f) % 360f - 180f;
            return from + d * t;
        }
    }
}
