using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Time-code clock value of a TSI: a date and time of day whose sub-second part is counted in
    /// frames at FPS frames per second. TSISystem keeps one fed by the TSI's date and time
    /// replies and advances it locally between queries.
    /// </summary>
    public class TCTime
    {
        private DateTime _time;
        private int _fps;

        /// <summary>
        /// Today, midnight, at the given frame rate.
        /// </summary>
        public TCTime(int fps)
        {
            _fps = (fps > 0) ? fps : 30;
            _time = DateTime.Today;
        }

        /// <summary>
        /// The time part of dateTime (milliseconds included) at the given frame rate.
        /// </summary>
        public TCTime(DateTime dateTime, int fps)
        {
            _fps = (fps > 0) ? fps : 30;
            _time = dateTime;
        }

        public TCTime(int year, int month, int day, int hours, int minutes, int seconds, int frames, int fps)
        {
            _fps = (fps > 0) ? fps : 30;
            _time = new DateTime(year, month, day, hours, minutes, seconds).AddMilliseconds(FramesToMilliseconds(frames));
        }

        public int Year { get { return _time.Year; } }
        public int Month { get { return _time.Month; } }
        public int Day { get { return _time.Day; } }
        public int Millisecond { get { return _time.Millisecond; } }
        public int FPS { get { return _fps; } }

        public DateTime GetTime()
        {
            return _time;
        }

        public void AddMilliseconds(int milliseconds)
        {
            _time = _time.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Whole frames elapsed after milliseconds, e.g. 500 ms at 30 fps gives 15.
        /// </summary>
        public int MillisecondsToFrames(int milliseconds)
        {
            return (milliseconds * _fps) / 1000;
        }

        private int FramesToMilliseconds(int frames)
        {
            return (frames * 1000) / _fps;
        }

        /// <summary>
        /// Time code text hh:mm:ss:ff.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:d2}:{1:d2}:{2:d2}:{3:d2}", _time.Hour, _time.Minute, _time.Second, MillisecondsToFrames(_time.Millisecond));
        }
    }
}
