/*
 * On Awake, this scene component registers itself with the train manager and sets that manager's
 * train from its inspector fields. It also supplies the train's spawn point.
 */
using Boomtown;
using UnityEngine;

namespace Boomtown
{
    public class Railroad : MonoBehaviour
    {
        private static Vector3 m_trainSpawn = new Vector3(0.0f, 0.0f, 0.5f);

        public bool m_Eastbound;
        public TrainCar.Type[] m_trainCars;
        public bool m_trainKills = true;
        public float m_trainSpeed = 5.0f;

        private LineRenderer m_renderer;

        private void Awake()
        {
            m_renderer = GetComponent<LineRenderer>();

            Game.TrainManager.Init(this);
            Train train = Game.TrainManager.GetTrain();
            train.SetSpeed(m_trainSpeed);
            train.SetKills(m_trainKills);

            if (m_Eastbound)
            {
                train.SetEastbound();
            }
        }

        public Vector3 GetTrainSpawn()
        {
            // The spawn point sits 0.5 units along z from the railroad, so a railroad at (10, 0,
            // 3) gives (10, 0, 3.5).
            return transform.position + m_trainSpawn;
        }
    }
}
