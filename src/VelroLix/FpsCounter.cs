/*
 * Shows frames per second averaged over a rolling window of recent frame times.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class FpsCounter : FastUpdatableMonoBehaviour
    {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private int _periodOfAverage = 60;

        private int _currentFrame;
        private float[] _values;

        void Start()
        { 
            // The buffer is created here, so FastUpdate relies on Start having run first.
            _values = new float[_periodOfAverage];
        }

        protected override void FastUpdate()
        {
            // Ring buffer: the frame counter modulo the period picks the slot to overwrite. Before
            // the buffer fills, unwritten slots stay zero and lower the average. For example, one
            // frame of 0.02 s gives an average of 0.02/60 and a reading of 3000.
            _values[_currentFrame++ % _periodOfAverage] = Time.deltaTime;
            float sum = 0;
            for (int i = 0; i < _periodOfAverage; i++)
                sum += _values[i];
            // Avoids dividing by zero when no time has been recorded.
            if (sum == 0) return;
            // The average frame time is inverted. With 60 slots of 0.02 s, the sum is 1.2, the
            // average is 0.02 and the display reads 50.
            _text.text = Mathf.RoundToInt(1f / (sum / _periodOfAverage)).ToString();
        }
    }
}
