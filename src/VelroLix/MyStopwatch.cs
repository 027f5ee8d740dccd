/*
 * Keeps one Stopwatch per id, created on the first Start or Stop, so repeated Start and Stop pairs
 * under one id add up. PrintResults lists each id with its total, formatted with en-US culture.
 * MyStopwatchValue exposes an instance through the generic value-asset base.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace VelroLix
{
    public class MyStopwatch
    {
        Dictionary<string, Stopwatch> _sws = new Dictionary<string, Stopwatch>();

        public void Start(string id)
        {
            var sw = getStopWatch(id);
            sw.Start();
        }

        public void Stop(string id)
        {
            var sw = getStopWatch(id);
            sw.Stop();
        }

        private Stopwatch getStopWatch(string id)
        {
            if (!_sws.ContainsKey(id))
                _sws.Add(id, new Stopwatch());

            return _sws[id];
        }

        public string PrintResults()
        {
            var strBuilder = new StringBuilder();
            CultureInfo ci = new CultureInfo("en-US");

            foreach (var kvp in _sws)
            {
                strBuilder.AppendLine(kvp.Key + ": " + kvp.Value.Elapsed.ToString("g", ci));
            }

            return strBuilder.ToString();
        }
    }

    [CreateAssetMenu(fileName = "MyStopwatchValue", menuName = "ElteDex/Values/Simple/MyStopwatchValue", order = 0)]
    public class MyStopwatchValue : ValueBase<MyStopwatch>
    {
    }
}
