/*
 * Measures the time between Start and a later Stop in two ways: the Windows performance counter
 * for nanosecond and millisecond figures, and DateTime.Now for a readable duration string. The
 * counter frequency is read once, at construction. The elapsed properties and per-iteration
 * helpers use whatever the last Start and Stop stored.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;

namespace MediaManager.Core
{
    public class QueryPerfCounter
    {
        [DllImport("KERNEL32")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        private long _start;
        private long _stop;
        private long _frequency;
        private readonly decimal MULTIPLIER = new decimal(1e+9);

        private DateTime _startTime;
        private DateTime _stopTime;

        public QueryPerfCounter()
        {
            // Ticks per second is the divisor for every counter figure, so construction fails with
            // Win32Exception if it cannot be read.
            if( !QueryPerformanceFrequency(out _frequency) )
            {
                throw new Win32Exception();
            }
        }

        public void Start()
        {
            QueryPerformanceCounter(out _start);
            _startTime = DateTime.Now;
        }

        public void Stop()
        {
            QueryPerformanceCounter(out _stop);
            _stopTime = DateTime.Now;
        }

        public double ElapsedNanos
        {
            // Converts the tick delta to nanoseconds: at a frequency of 10,000,000, a delta of
            // 25,000 ticks gives 25000 × 1e9 / 1e7 = 2,500,000.
            get { return ((_stop - _start) * (double)MULTIPLIER) / _frequency; }
        }

        public ulong ElapsedMillis
        {
            // The cast truncates, so 2,500,000 ns gives 2.
            get { return (ulong)(ElapsedNanos / 1000000); }
        }

        public string TimeString
        {
            get
            {
                // Uses the wall-clock times, not the counter. Only nonzero units appear, e.g. 1.25
                // s gives "1 second and 250 msecs " with a trailing space, and a zero span gives
                // "".
                TimeSpan stop = _stopTime - _startTime;

                StringBuilder sb = new StringBuilder();

                if( stop.Days != 0 )
                {
                    sb.Append(stop.Days + " day" + (stop.Days > 1 ? "s " : " "));
                }

                if( stop.Hours != 0 )
                {
                    sb.Append(stop.Hours + " hour" + (stop.Hours > 1 ? "s " : " "));
                }

                if( stop.Minutes != 0 )
                {
                    sb.Append(stop.Minutes + " minute" + (stop.Minutes > 1 ? "s " : " "));
                }

                if( stop.Seconds != 0 )
                {
                    sb.Append(stop.Seconds + " second" + (stop.Seconds > 1 ? "s " : " ") + (stop.Milliseconds != 0 ? "and " : ""));
                }

                if( stop.Milliseconds != 0 )
                {
                    sb.Append(stop.Milliseconds + " msec" + (stop.Milliseconds > 1 ? "s " : " "));
                }

                return sb.ToString();
            }
        }

        public double GetDurationNanos(int iterations)
        {
            // Per-iteration average. Iterations of 0 yields infinity or NaN, not an exception.
            return ElapsedNanos/iterations;
        }

        public double GetDurationMillis(int iterations)
        {
            return (ElapsedNanos/iterations)/1000000;
        }
    }
}
