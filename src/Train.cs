using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// The engine, on the prefab "Prefabs/Train/Train". It runs along x on the railroad: it comes
    /// in from its spawn point, slows to a stop at the station, and when sent away speeds up and
    /// leaves as far past the station as it came from, then waits off the map at the spawn point.
    /// Cars are its children, laid out one behind another.
    /// </summary>
    public class Train : MonoBehaviour
    {
        public enum Status
        {
            Away,
            Arriving,
            Stopped,
            Departing
        }

        public event Action<Status> OnStatusChanged;

        [SerializeField]
        private SpriteRenderer m_renderer;

        /// <summary>
        /// Length of the engine; the first car is coupled this far behind the engine's pivot.
        /// </summary>
        [SerializeField]
        private int m_length;

        /// <summary>
        /// One prefab per car type; AddCar copies the first one of the asked type.
        /// </summary>
        [SerializeField]
        private List<TrainCar> m_carPrefabs;

        /// <summary>
        /// One sprite set per colour, looked up by SetColor.
        /// </summary>
        [SerializeField]
        private List<TrainAssets> m_assets;

        /// <summary>
        /// Units per second squared, both when speeding up and when slowing to the stop.
        /// </summary>
        [SerializeField]
        private float m_acceleration = 1.0f;

        /// <summary>
        /// At or above this speed the cars hurt the characters they run over.
        /// </summary>
        [SerializeField]
        private float m_killingSpeed = 1.0f;

        private List<TrainCar> m_cars = new List<TrainCar>();
        private TrainAssets m_colorAssets = null;
        private Status m_status = Status.Away;
        private float m_speed = 5.0f;
        private float m_currentSpeed = 0.0f;
        private bool m_kills = true;
        /// <summary>
        /// +1 eastbound (toward +x), -1 westbound. The art faces west and is flipped eastbound.
        /// </summary>
        private float m_direction = -1.0f;
        private Vector3 m_spawn;
        private float m_stopX;

        public bool Kills
        {
            get { return m_kills; }
        }

        public bool IsKillingSpeed
        {
            get { return m_currentSpeed >= m_killingSpeed; }
        }

        public float CurrentSpeed
        {
            get { return m_currentSpeed; }
        }

        private void Awake()
        {
            m_spawn = transform.position;
        }

        public void SetSpeed(float speed)
        {
            m_speed = speed;
        }

        public void SetKills(bool kills)
        {
            m_kills = kills;
        }

        public void SetEastbound()
        {
            m_direction = 1.0f;
            m_renderer.flipX = true;
            LayOutCars();
        }

        public Status GetStatus()
        {
            return m_status;
        }

        public TrainCar AddCar(TrainCar.Type type)
        {
            TrainCar prefab = m_carPrefabs.Find(c => c.GetCarType() == type);
            TrainCar car = Instantiate(prefab, transform);
            car.SetTrain(this);
            m_cars.Add(car);

            ApplyColor(car);
            LayOutCars();
            return car;
        }

        public void SetColor(TrainColor color)
        {
            // A colour with no sprite set leaves the current sprites.
            m_colorAssets = m_assets.Find(a => a.m_color == color);
            if (m_colorAssets == null) { return; }

            m_renderer.sprite = m_colorAssets.m_engine;
            foreach (TrainCar car in m_cars)
            {
                ApplyColor(car);
            }
        }

        private void ApplyColor(TrainCar car)
        {
            // Only the engine and passenger cars have a sprite per colour.
            if (m_colorAssets != null && car.GetCarType() == TrainCar.Type.Passenger)
            {
                car.Renderer.sprite = m_colorAssets.m_passenger;
            }
        }

        /// <summary>
        /// Couples each car behind the one before it, starting behind the engine, e.g. engine 4
        /// and cars 3 and 3 put the cars 4 and 7 units behind the engine's pivot.
        /// </summary>
        private void LayOutCars()
        {
            float offset = m_length;
            foreach (TrainCar car in m_cars)
            {
                car.transform.localPosition = new Vector3(-m_direction * offset, 0.0f, 0.0f);
                car.Renderer.flipX = m_direction > 0.0f;
                offset += car.GetLength();
            }
        }

        private float GetTotalLength()
        {
            float length = m_length;
            foreach (TrainCar car in m_cars)
            {
                length += car.GetLength();
            }
            return length;
        }

        public List<Transform> GetPassengerSlots()
        {
            List<Transform> slots = new List<Transform>();
            foreach (TrainCar car in FindCarsOfType(TrainCar.Type.Passenger))
            {
                slots.Add(car.GetLoadTransform());
            }
            return slots;
        }

        public List<TrainCar> FindCarsOfType(TrainCar.Type type)
        {
            return m_cars.FindAll(c => c.GetCarType() == type);
        }

        public void EnableBlocker(bool value)
        {
            foreach (TrainCar car in m_cars)
            {
                car.EnableBlocker(value);
            }
        }

        /// <summary>
        /// Starts from the spawn point at full speed toward the station.
        /// </summary>
        public void Approach()
        {
            transform.position = m_spawn;
            m_currentSpeed = m_speed;
            SetStatus(Status.Arriving);
        }

        /// <summary>
        /// Puts the train straight at the station's stop.
        /// </summary>
        public void Teleport()
        {
            Vector3 position = transform.position;
            Game.TrainManager.GetStationDestination(ref position.x);
            transform.position = position;
            Stop();
        }

        public void Depart()
        {
            SetStatus(Status.Departing);
        }

        private void Update()
        {
            float deltaTime = UnityEngine.Time.deltaTime;
            Vector3 position = transform.position;

            if (m_status == Status.Arriving)
            {
                // With no station the train stops where it is.
                float destination = position.x;
                Game.TrainManager.GetStationDestination(ref destination);
                float remaining = (destination - position.x) * m_direction;

                // The fastest speed that can still brake to the stop, so the train slows evenly
                // into the station.
                m_currentSpeed = Mathf.Min(m_speed, Mathf.Sqrt(2.0f * m_acceleration * Mathf.Max(remaining, 0.0f)));
                float step = m_currentSpeed * deltaTime;
                if (step >= remaining)
                {
                    position.x = destination;
                    transform.position = position;
                    Stop();
                    return;
                }
                position.x += step * m_direction;
                transform.position = position;
            }
            else if (m_status == Status.Departing)
            {
                m_currentSpeed = Mathf.Min(m_speed, m_currentSpeed + m_acceleration * deltaTime);
                position.x += m_currentSpeed * deltaTime * m_direction;
                transform.position = position;

                // Gone once the last car is as far past the station as the spawn point was before
                // it.
                float travelled = (position.x - m_stopX) * m_direction;
                if (travelled >= (m_stopX - m_spawn.x) * m_direction + GetTotalLength())
                {
                    transform.position = m_spawn;
                    m_currentSpeed = 0.0f;
                    SetStatus(Status.Away);
                }
            }
        }

        private void Stop()
        {
            m_currentSpeed = 0.0f;
            m_stopX = transform.position.x;

            // The track under the stationed cars is tagged for pathing.
            foreach (TrainCar car in m_cars)
            {
                car.UpdatePath();
            }

            SetStatus(Status.Stopped);
            Game.TrainManager.Arrival(this);
        }

        private void SetStatus(Status status)
        {
            m_status = status;
            if (OnStatusChanged != null)
            {
                OnStatusChanged(status);
            }
        }
    }
}
