/*
 * Flowgraph node that starts or restarts a named timer in a static table, which StopTimer also
 * reads, and then continues through its Sync output. Timers measure wall-clock time from
 * DateTime.Now, minus the time spent paused. Each pause is recorded when it starts and added to a
 * running total when it ends. pauseAllTimers records which timers it paused, so unpauseAllTimers
 * resumes only those and leaves separately paused timers alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace flowgraph.nodes.timer
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    public class StartTimer : Node
    {
        public string timerTag;

        public override string Title
        {
            get
            {
                return string.Format("Start Timer [{0}]", timerTag);
            }
        }


        /// <summary>
        /// durationPaused sums finished pauses; startTimePause matters only while isPaused is true.
        /// </summary>
        public class Timer
        {
            public DateTime startTime;
            public TimeSpan durationPaused;
            public DateTime startTimePause;
            public bool isPaused;
        }

        /**
         * Returns a timer dictionary
         */
        public static Dictionary<string, Timer> _Timers = new Dictionary<string, Timer>();
        /// <summary>
        /// Names paused by pauseAllTimers, remembered so unpauseAllTimers resumes exactly those.
        /// </summary>
        public static List<string> _RunningTimers = new List<string>();
        public static Timer CreateTimer(string aname)
        {
            Timer newTimer = new Timer();
            newTimer.startTime = DateTime.Now;
            newTimer.durationPaused = TimeSpan.Zero;

            // Assigning by key replaces any timer of the same name, so starting it again restarts
            // from zero with no pause history.
            _Timers[aname] = newTimer;

            return newTimer;
        }

        public static Timer getTimer(string aname)
        {
            if (_Timers.ContainsKey(aname))
            {
                return _Timers[aname];
            }
            return null;
        }

        /**
         * Pause or Unpause a timer
         */
        public static void pauseTimer(string aname, bool pause)
        {
            Timer timer = getTimer(aname);
            if (timer != null)
            {
                if (pause == true)
                {
                    if (timer.isPaused == false)
                    {
                        timer.startTimePause = DateTime.Now;
                        timer.isPaused = true;
                    }
                }
                else
                {
                    if (timer.isPaused == true)
                    {
                        TimeSpan pauseInLastPause = DateTime.Now - timer.startTimePause;
                        timer.durationPaused += pauseInLastPause;
                        timer.isPaused = false;
                    }

                }
            }
        }

        /**
         *  Get the difference between two DateTimes
         */
        public static bool getTimerDuration(string aname, out TimeSpan duration)
        {
            Timer timer = getTimer(aname);
            if (timer != null)
            {
                TimeSpan pauseUntilNow = TimeSpan.Zero;
                if (timer.isPaused)
                {
                    pauseUntilNow = DateTime.Now - timer.startTimePause;
                }
                pauseUntilNow += timer.durationPaused;
                duration = DateTime.Now - timer.startTime - pauseUntilNow;
                return true;
            }
            else
            {
                duration = TimeSpan.Zero;
                return false;
            }
        }

        public static void removeTimer(string aname)
        {
            if (_Timers.ContainsKey(aname))
            {
                _Timers.Remove(aname);
            }

        }

        public static void pauseAllTimers()
        {
            _RunningTimers = new List<string>();
            // Only timers running now are paused and recorded; already paused ones stay out of the
            // list and stay paused after unpauseAllTimers.
            foreach (var timer in _Timers)
            {
                Timer _timer = timer.Value;
                if (_timer.isPaused == false)
                {
                    pauseTimer(timer.Key, true);
                    _RunningTimers.Add(timer.Key);
                }

            }
        }

        public static void unpauseAllTimers()
        {
            foreach (var key in _RunningTimers)
            {
                pauseTimer(key, false);
            }
            _RunningTimers.Clear();
        }

        public void Sync()
        {
            StartTimer.CreateTimer(this.timerTag);
            SyncVia("Sync");
        }
    }
}
