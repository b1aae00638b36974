/*
 * Keeps a game clock that advances by Time.deltaTime on each Update, plus a set of callback timers
 * keyed by id that run against it. SetTimer and CancelTimer only queue changes. Update applies
 * queued adds, then queued removes, advances the clock, runs every timer and drops the one-shot
 * timers that fired. Pause, Unpause and SetScale set Unity's Time.timeScale, which also scales the
 * deltaTime the clock uses. GetDateTimeString and GetTimeFromNext treat each game second as one
 * in-world minute, starting from day 1 at 06:00.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Super simple timer
    /// </summary>
    public class TimeManager
    {
        [Serializable]
        public class SaveData
        {
            public float m_gameTime;

            public uint m_idSeed;

            public Dictionary<uint, Timer> m_timers = new Dictionary<uint, Timer>();

            public List<KeyValuePair<uint, Timer>> m_timersToAdd = new List<KeyValuePair<uint, Timer>>();

            public List<uint> m_timersToRemove = new List<uint>();
        }

        /// <summary>
        /// One scheduled callback. Run fires m_action once the clock reaches m_endTime and
        /// otherwise reports elapsed time to m_update.
        /// </summary>
        public class Timer
        {
            /// <summary>
            /// Absolute game time at which the timer fires, not a remaining duration.
            /// </summary>
            public float m_endTime { get; private set; }

            public bool m_expired { get; private set; }

            private float m_duration;

            private Action m_action;

            private Action<float> m_update;

            private bool m_recurring;

            public Timer(
                    float endTime
                ,   float duration
                ,   Action action
                ,   Action<float> update
                ,   bool recurring)
            {
                m_duration = duration;

                m_endTime = endTime;

                m_action = action;

                m_update = update;

                m_recurring = recurring;

                m_expired = false;
            }

            public void Run(float gameTime)
            {
                if (m_expired)
                {
                    return;
                }

                m_expired = gameTime >= m_endTime;

                if (m_expired)
                {
                    if (m_action != null)
                    {
                        m_action();
                    }

                    if (m_recurring)
                    {
                        // Rearms from the time it fired, not from the old end time, so lateness
                        // carries over: duration 1 fired at 1.02 next ends at 2.02.
                        m_endTime = gameTime + m_duration;

                        m_expired = false;
                    }
                }
                else if (m_update != null)
                {
                    // Passes elapsed time: duration 5, end 10, clock 7 gives 5 − 3 = 2. The frame
                    // on which the timer fires gets no update call.
                    m_update(m_duration - (m_endTime - gameTime));
                }
            }
        }

        public TimeManager()
        {

        }

        /// <summary>
        /// Copies the clock, id seed and collections, but the Timer objects are shared, so later
        /// Runs also change the end times of saved timers.
        /// </summary>
        public SaveData Save()
        {
            var data = new SaveData();

            data.m_gameTime = m_gameTime;

            data.m_idSeed = m_idSeed;

            data.m_timers = new Dictionary<uint, Timer>(m_timers);

            data.m_timersToAdd = new List<KeyValuePair<uint, Timer>>(m_timersToAdd);

            data.m_timersToRemove = new List<uint>(m_timersToRemove);

            return data;
        }

        /// <summary>
        /// Replaces all state, and ids continue from the saved seed.
        /// </summary>
        public void Load(SaveData data)
        {
            m_gameTime = data.m_gameTime;

            m_idSeed = data.m_idSeed;

            m_timers = new Dictionary<uint, Timer>(data.m_timers);

            m_timersToAdd = new List<KeyValuePair<uint, Timer>>(data.m_timersToAdd);

            m_timersToRemove = new List<uint>(data.m_timersToRemove);
        }

        /// <summary>
        /// Restarts the clock at 0, and ids start again at STARTING_ID.
        /// </summary>
        public void Clear()
        {
            m_gameTime = 0;

            m_idSeed = STARTING_ID;

            m_timers.Clear();

            m_timersToAdd.Clear();

            m_timersToRemove.Clear();
        }

        /// <summary>
        /// Adds are applied before removes, so a timer set and cancelled before the same Update is
        /// added and then removed, never running.
        /// </summary>
        public void Update()
        {
            // Update timers
            foreach (var timer in m_timersToAdd)
            {
                m_timers.Add(timer.Key, timer.Value);
            }

            m_timersToAdd.Clear();

            foreach (var timer in m_timersToRemove)
            {
                m_timers.Remove(timer);
            }

            m_timersToRemove.Clear();

            // Increment global game timer
            m_gameTime += Time.deltaTime;
            
            // Run
            {
                // Expired ids are collected and removed after the loop because the dictionary
                // cannot change while it is being enumerated. Callbacks that call SetTimer or
                // CancelTimer only touch the queues, so their changes apply on the next Update.
                var timersToRemove = new List<uint>();

                foreach (var id_timer in m_timers)
                {
                    var timer = id_timer.Value;

                    timer.Run(m_gameTime);

                    // Recurring timers clear m_expired inside Run, so only one-shot timers that
                    // fired reach this list.
                    if (timer.m_expired)
                    {
                        timersToRemove.Add(id_timer.Key);
                    }
                }

                // Remove expired, non-recurring timers
                foreach (var id in timersToRemove)
                {
                    m_timers.Remove(id);
                }
            }
        }

        public void Pause()
        {
            // A time scale of 0 makes deltaTime 0, so the clock and all timers stop. Code driven
            // by unscaled time, such as Area's secured flash, keeps running.
            Time.timeScale = 0;
        }

        public void Unpause()
        {
            // Sets the scale to 1, discarding any scale chosen through SetScale.
            Time.timeScale = 1;
        }

        public bool IsPaused()
        {
            // Only an exact 0 counts as paused; a small scale set through SetScale does not.
            return Time.timeScale == 0;
        }

        public void SetScale(float scale)
        {
            Time.timeScale = scale;
        }

        public uint SetTimer(
                float duration
            ,   Action action
            ,   Action<float> update = null
            ,   bool recurring = false)
        {
            // The new timer sits in the add queue until the next Update, so GetTimerRemaining
            // returns -1 for it until then.
            var timerId = GenerateId();

            // The end time is measured from the current clock: clock 12 plus duration 3 fires at
            // 15.
            var timer = new Timer(
                    m_gameTime + duration
                ,   duration
                ,   action, update
                ,   recurring);

            m_timersToAdd.Add(new KeyValuePair<uint, Timer>(timerId, timer));

            return timerId;
        }

        public void CancelTimer(
            uint id)
        {
            // The removal is applied at the start of the next Update, before timers run, so the
            // timer does not fire again. An unknown or finished id does nothing.
            m_timersToRemove.Add(id);
        }

        /// <returns>Seconds remaining, negative if no timer set</returns>
        public float GetTimerRemaining(
            uint timerId)
        {
            // Timers in m_timers always end after the current clock once Update has run, so -1
            // marks an id that is unknown, still queued or finished.
            var remaining = -1f;

            if (m_timers.ContainsKey(timerId))
            {
                remaining = m_timers[timerId].m_endTime - m_gameTime;
            }

            return remaining;
        }

        public float GetGameTime()
        {
            return m_gameTime;
        }

        public float GetTimeSince(float when)
        {
            return m_gameTime - when;
        }

        public string GetDateTimeString()
        {
            // Start time plus the game time elapsed
            var timeSpan = m_startDateTime + TimeSpan.FromMinutes(Mathf.Ceil(m_gameTime));

            // Today at 12:00 am
            var dateTime = DateTime.Today + timeSpan;

            // Ceil rounds a partial second up to a whole minute. At 0.2 s, day 1 06:00 becomes 1
            // day 06:01, shown as DAY 1, 06:01 AM. Today only supplies a date for the hh:mm tt
            // format. At 1080 s the time is 2 days 00:00, shown as DAY 2, 12:00 AM.
            return string.Format("DAY {0}, ", timeSpan.Days) + dateTime.ToString("hh:mm tt");
        }

        public string GetGameTimeString()
        {
            return ConvertTimeToString(m_gameTime);
        }

        private uint GenerateId()
        {
            // Post-increment hands out the current seed, so the first id is 1 and the next is 2.
            return m_idSeed++;
        }

        public static string ConvertTimeToString(float time)
        {
            // Only the Minutes field is shown, so hours drop out: 3725 s shows as 2:05. Ceil
            // rounds 59.1 s up to 1:00.
            var timeSpan = TimeSpan.FromSeconds(Mathf.Ceil(time));

            return string.Format("{0:D1}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }

         public static string ConvertLongTimeToString(float time)
        {
            var timeSpan = TimeSpan.FromSeconds(Mathf.Ceil(time));

            // Only the Hours field is shown, so days drop out: 90000 s is 1 day 1 hour and shows
            // as 1:00:00.
            return string.Format("{0:D}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Unlike GetDateTimeString there is no Ceil here, and building the time of day from hours,
        /// minutes and seconds drops milliseconds and the day count.
        /// </summary>
        public float GetTimeFromNext(
                TimeSpan desired)
        {
            // Current time
            var timeSpan = m_startDateTime + TimeSpan.FromMinutes(m_gameTime);

            // Adjust to midnight
            var time = new TimeSpan(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

            // Desired time from now
            var diff = desired - time;

            // Go to next day
            if (diff.TotalSeconds < 0)
            {
                // A desired time earlier in the day moves to tomorrow. At 06:00, asking for 05:00
                // gives −1 h + 24 h = 23 h, returned as 1380. Asking for the current time gives 0.
                diff += TimeSpan.FromHours(24);
            }

            // The result is in in-world minutes, which is the same number of game seconds on this
            // clock.
            return (float)diff.TotalMinutes;
        }

        public float GetTimeFromNext(
                int hour
            ,   int minute)
        {
            return GetTimeFromNext(
                new TimeSpan(hour, minute, 0));
        }

        private float m_gameTime;

        /// <summary>
        /// One day and six hours, so the day counter in GetDateTimeString starts at 1 and the clock
        /// starts at 06:00.
        /// </summary>
        private TimeSpan m_startDateTime = new TimeSpan(1, 6, 0, 0);

        private const uint STARTING_ID = 1; // For some reason, this has to start at 1

        private uint m_idSeed = STARTING_ID;
        /// <summary>
        /// Live timers. Only Update changes this dictionary; SetTimer and CancelTimer go through
        /// the two queues below.
        /// </summary>
        private Dictionary<uint, Timer> m_timers = new Dictionary<uint, Timer>();

        private List<KeyValuePair<uint, Timer>> m_timersToAdd = new List<KeyValuePair<uint, Timer>>();
        private List<uint> m_timersToRemove = new List<uint>();
    }
}
