/*
 * Delays one chosen boolean value. Any value other than DelayValue passes through at once.
 * DelayValue is returned only after it has been passed in without a break for longer than MinTime,
 * and until then its opposite is returned. For example, with DelayValue false and MinTime 0.5, a
 * switch to false at time 10 keeps returning true until time 10.5.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class TimeBool
    {
        public float        MinTime { get; private set; }
        public bool         DelayValue { get; private set; }
        private float       _setTime;
        private bool        _lastValue;

        public TimeBool(float minTime, bool delayValue)
        {
            MinTime = minTime;
            _setTime = -1;
            DelayValue = delayValue;
        }

        public bool SetValue(bool v)
        {
            if (v != DelayValue)
            {
                _lastValue = v;
                return v;
            }

            // The timestamp resets only on a change, so repeated calls do not restart the wait; a
            // first call equal to DelayValue false skips this and measures from -1.
            if (_lastValue != v)
            {
                _setTime = Time.time;
                _lastValue = v;
            }

            var time = Time.time - _setTime;
            if (time > MinTime)
            {
                return DelayValue;
            }

            return !DelayValue;
        }
    }
}
