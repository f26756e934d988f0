/*
 * A polled one-shot deadline timer. Start fixes a deadline a given number of milliseconds from now
 * and arms the timer. Expired compares the clock with that deadline and reports IDLE, RUNNING or
 * EXPIRED plus the distance in milliseconds, and it can disarm the timer by returning RESET.
 * Start, Stop and Expired change the flags and the deadline under timerLock.
 */
using System;

namespace TallyConsoleApplication
{
    class ElapsedTimer
    {
        public enum ElapseResult { IDLE, RUNNING, RESET, EXPIRED };
        private DateTime ScheduledTime;
        /// <summary>
        /// set and running are always changed together; Expired treats the timer as idle unless
        /// both are true.
        /// </summary>
        private bool set = false;
        private bool running = false;
        private object timerLock = new object();

        public ElapsedTimer(double ms)
        {
            lock (timerLock)
            {
                ScheduledTime = DateTime.Now;
                ScheduledTime = ScheduledTime.AddMilliseconds(ms);
                set = true;
                running = true;
            }
        }

        /// <summary>
        /// Leaves the timer disarmed, so Expired returns IDLE until Start is called.
        /// </summary>
        public ElapsedTimer()
        {
            lock (timerLock)
            {
                ScheduledTime = new DateTime();
                ScheduledTime = DateTime.Now;
            }
        }

        public void Start(double ms)
        {
            lock (timerLock)
            {
                ScheduledTime = DateTime.Now;
                ScheduledTime = ScheduledTime.AddMilliseconds(ms);
                set = running = true;
            }
        }

        /// <summary>
        /// Disarms the timer; later polls return IDLE with 0 ms.
        /// </summary>
        public void Stop()
        {
            lock (timerLock)
            {
                ScheduledTime = DateTime.Now;
                set = running = false;
            }
        }

        public ElapseResult Expired(bool reset = false)
        {
            long millisecFromExpiry;
            return Expired(out millisecFromExpiry, reset);
        }
        /// <summary>
        /// The clock is read once, before the lock, so every branch compares against the same
        /// instant. Example: after Start(5000), a poll 3200 ms later gives RUNNING with 1800, and a
        /// poll at 5100 ms gives EXPIRED with 100, with any fraction dropped by the long cast.
        /// </summary>
        public ElapseResult Expired(out long millisecFromExpiry, bool reset = false)
        {
            DateTime Now = new DateTime();
            Now = DateTime.Now;
            ElapseResult ElapseRes;
            // line records which branch ran, for the closing debug output.
            string line = Utils.__LINE__(71);
            string nowstring = Now.ToString("hh:mm:ss.fffffff");
            string expirestring = ScheduledTime.ToString("hh:mm:ss.fffffff");
            Utils.WriteDebugOutput42(String.Format("{0}-{1} now={2} sched={3} set={4} running={5} reset={6} ", Utils.__FUNCTION__("Expired"), Utils.__LINE__(77), nowstring, expirestring, set, running, reset));
            millisecFromExpiry = 0;
            lock (timerLock)
            {
                if (!set || !running)
                {
                    line = Utils.__LINE__(85);
                    millisecFromExpiry = 0;
                    ElapseRes = ElapsedTimer.ElapseResult.IDLE;
                }
                else if (Now >= ScheduledTime)
                {
                    line = Utils.__LINE__(93);
                    TimeSpan rem = Now - ScheduledTime;
                    millisecFromExpiry = (long)rem.TotalMilliseconds;
                    ElapseRes = ElapsedTimer.ElapseResult.EXPIRED;
                    // With reset, the expiry is reported once as RESET and the timer is disarmed,
                    // so the next poll returns IDLE instead of EXPIRED again.
                    if (reset)
                    {
                        line = Utils.__LINE__(103);
                        set = running = false;
                        ElapseRes = ElapsedTimer.ElapseResult.RESET;
                    }
                }
                else
                {
                    line = Utils.__LINE__(110);
                    TimeSpan rem = ScheduledTime - Now;
                    millisecFromExpiry = (long)rem.TotalMilliseconds;
                    ElapseRes = ElapsedTimer.ElapseResult.RUNNING;
                }
            }
            nowstring = Now.ToString("hh:mm:ss.fffffff");
            expirestring = ScheduledTime.ToString("hh:mm:ss.fffffff");
            Utils.WriteDebugOutput42(String.Format("{0}-{1} now={2} sched={3} set={4} running={5} reset={6} result={7} prg={8} ms={9} ", Utils.__FUNCTION__("Expired"), Utils.__LINE__(122), nowstring, expirestring, set, running, reset, ElapseRes.ToString(), line, millisecFromExpiry));
            return ElapseRes;
        }

        /// <summary>
        /// Starts a 5000 ms timer and logs the remaining milliseconds every 500 ms until Expired
        /// reports EXPIRED.
        /// </summary>
        public void test()
        {
            timerLock = new ElapsedTimer();
            Start(5000);
            long millisec;
            while (Expired(out millisec) != ElapseResult.EXPIRED)
            {
                Utils.WriteDebugOutput42(String.Format("{0},{1}", DateTime.Now.ToString("hh:mm:ss.fffffff"), millisec));
                System.Threading.Thread.Sleep(500);
            }
            Utils.WriteDebugOutput42(DateTime.Now.ToString("hh:mm:ss.fffffff"));
        }
    }
}
