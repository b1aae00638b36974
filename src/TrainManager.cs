/*
 * Runs the cycle of one train between its spawn and the station. Init spawns the train prefab at
 * the railroad's spawn, adds the listed cars and subscribes to status changes. Status Away
 * schedules RequestTrain for the next daily train time. Status Stopped starts a minimum stationed
 * timer, and Update polls for it, then schedules departure five seconds later, which calls
 * SendAwayTrain. Arrival spawns queued passengers into the train's seats, staggering them when the
 * seats run out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public class TrainManager
    {
        private Train m_train = null;
        private Railroad m_railroad = null;
        private TrainStation m_trainStation = null;
        private uint m_nextTrainTimerId = 0;
        private uint m_departureTimerId = 0;
        /// <summary>
        /// True from the Stopped status until Update schedules the departure; IsTrainStationed
        /// reports it.
        /// </summary>
        private bool m_handleArrival = false;
        private bool m_departureScheduled = false;
        /// <summary>
        /// Set by a timer of m_minimumStationedTime seconds; Update clears it together with
        /// m_handleArrival.
        /// </summary>
        private bool m_minimumStationedTimeMet = false;
        private const float DISEMBARK_INTERVAL = 1.0f; // Seconds

        private TimeSpan m_dailyTrainTime;
        private float m_minimumStationedTime = 60.0f;

        private List<CharacterSpawn> m_passengers = new List<CharacterSpawn>();
        /// <summary>
        /// True while a RequestTrain timer is pending; ScheduleNextTrain ignores calls while it is
        /// set.
        /// </summary>
        private bool m_trainSchedule = false;

        public void Init(Railroad railroad)
        {
            m_railroad = railroad;
            SpawnTrain();
        }

        public void AddPassenger(CharacterSpawn spawn)
        {
            m_passengers.Add(spawn);
        }

        public void Update()
        {
            if (m_handleArrival)
            {
                if (m_minimumStationedTimeMet)
                {
                    ScheduleTrainDeparture();
                    m_minimumStationedTimeMet = false;
                    m_handleArrival = false;
                }
            }
        }

        private void SpawnTrain()
        {
            Vector3 position = m_railroad.GetTrainSpawn();
            GameObject trainObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Train/Train"), position, Quaternion.identity);
            trainObject.name = "Train";
            m_train = trainObject.GetComponent<Train>();

            // The car list may be null, in which case the train keeps only what the prefab has.
            if (m_railroad.m_trainCars != null)
            {
                foreach (TrainCar.Type type in m_railroad.m_trainCars)
                {
                    m_train.AddCar(type);
                }
            }

            m_train.OnStatusChanged += HandleTrainStatusChange;
        }

        public Train GetTrain()
        {
            return m_train;
        }

        public TrainStation GetStation()
        {
            return m_trainStation;
        }

        private void HandleTrainStatusChange(Train.Status status)
        {
            switch (status)
            {
                case Train.Status.Away:
                    ScheduleNextTrain();
                    break;

                case Train.Status.Stopped:
                    Game.Time.SetTimer(m_minimumStationedTime, () => { m_minimumStationedTimeMet = true; });
                    m_handleArrival = true;
                    break;
            }
        }

        public void AddStation(TrainStation station)
        {
            m_trainStation = station;
        }

        public bool GetStationDestination(ref float destination)
        {
            if (m_trainStation != null)
            {
                // Only the x coordinate is given as the destination.
                destination = m_trainStation.transform.position.x;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the timer id, so GetNextTrainTime afterwards queries id 0, and the schedule, so
        /// the next train can be scheduled.
        /// </summary>
        public void RequestTrain()
        {
            m_train.Approach();
            m_nextTrainTimerId = 0;
            m_trainSchedule = false;
        }

        public void SendAwayTrain()
        {
            m_train.Depart();
            m_departureScheduled = false;
        }

        public bool IsTrainStationed()
        {
            return m_handleArrival;
        }

        public void SetDailyTrain(int hour, int minute)
        {
            m_dailyTrainTime = new TimeSpan(hour, minute, 0);
        }

        public void Arrival(Train train)
        {
            if (m_passengers.Count == 0) { return; }

            float timeDelay = 0.0f;

            List<Transform> passengerSlots = train.GetPassengerSlots();
           
            if (passengerSlots.Count == 0)
            {
                Debug.LogError("Train has passengers but no passenger cars!");
                return;
            }

            int slotIndex = 0;
            // Seats are reused in passes, and each full pass adds 1 second: 5 passengers and 2
            // seats give delays 0, 0, 1, 1, 2.
            foreach (CharacterSpawn spawn in m_passengers)
            {
                if (slotIndex >= passengerSlots.Count)
                {
                    timeDelay += 1.0f;
                    slotIndex = 0;
                }

                Transform seat = passengerSlots[slotIndex];
                // spawn and seat are new for each iteration, so each timer spawns its own
                // passenger into its own seat.
                Game.Time.SetTimer(timeDelay, () => { spawn.Spawn(seat); });

                ++slotIndex;
            }
        }

        public void ScheduleNextTrain()
        {
            // Seconds until the next occurrence of the daily time, as Game.Time reports it.
            float seconds = Game.Time.GetTimeFromNext(m_dailyTrainTime);
            ScheduleNextTrain(seconds);
        }

        public void ScheduleNextTrain(float time)
        {
            // Ignores the call while a train is already scheduled; RequestTrain clears it.
            if (m_trainSchedule) { return; }

            m_nextTrainTimerId = Game.Time.SetTimer(time, RequestTrain);
            m_trainSchedule = true;
        }

        public void TeleportTrain()
        {
            RequestTrain();
            m_train.Teleport();
        }

        private void ScheduleTrainDeparture()
        {
            // Departure comes a fixed 5 seconds after the minimum stationed time is met.
            m_departureTimerId = Game.Time.SetTimer(5, SendAwayTrain);
            m_departureScheduled = true;
        }

        public bool IsDepartureScheduled()
        {
            return m_departureScheduled;
        }

        public float GetNextTrainTime()
        {
            return Game.Time.GetTimerRemaining(m_nextTrainTimerId);
        }

        public float GetDepartureTime()
        { 
            return Game.Time.GetTimerRemaining(m_departureTimerId);
        }

        public Train.Status GetStatus()
        {
            // A train that does not exist yet counts as Away.
            return (m_train == null) ? Train.Status.Away : m_train.GetStatus();
        }

        public CoalCar GetFirstCoalCarWithCapacity()
        {
            List<TrainCar> cars = m_train.FindCarsOfType(TrainCar.Type.Coal);
            // Returns the first car that FindCarsOfType gives; the as cast yields null if it is
            // not a CoalCar.
            return cars.Count > 0 ? cars[0] as CoalCar : null;
        }
    }
}
