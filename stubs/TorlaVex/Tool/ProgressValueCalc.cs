// Stand-in for the TorlaVex SDK's ProgressValueCalc: an estimated progress value that climbs over a given time.
using System;
using System.Windows.Threading;

namespace TorlaVex.Tool
{
    public class ProgressValueChangedEventArgs : EventArgs
    {
        public ProgressValueChangedEventArgs(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }

    /// <summary>
    /// After SetStepValue(max, milliseconds) and Start, the value climbs from 0 in steps of 1 up to
    /// max - 1, spread over the given time, raising ProgressValueChanged at each step on the thread
    /// that called Start. Done stops it and raises Completed.
    /// </summary>
    public class ProgressValueCalc
    {
        private DispatcherTimer _timer;
        private double _maxValue = 100;
        private double _milliseconds = 5000;
        private double _value;

        public event EventHandler<ProgressValueChangedEventArgs> ProgressValueChanged;
        public event EventHandler Completed;

        public void SetStepValue(double maxValue, double milliseconds)
        {
            _maxValue = maxValue;
            _milliseconds = milliseconds;
        }

        public void Start()
        {
            Stop();
            _value = 0;
            double steps = Math.Max(1, Math.Floor(_maxValue));
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(1, _milliseconds / steps)) };
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        public void Done()
        {
            Stop();
            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_value + 1 >= _maxValue)
            {
                Stop();
                return;
            }
            _value += 1;
            ProgressValueChanged?.Invoke(this, new ProgressValueChangedEventArgs(_value));
        }

        private void Stop()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _timer = null;
            }
        }
    }
}
