/*
 * Holds one timestamped float sample, which LiveDataVariableNew stores and scans for its
 * statistics.
 */
using System;
using Telerik.Windows.Data;

namespace Lorvanex.UI
{
    public class LiveEntry
    {
        public DateTime time { get; set; }
        public float value { get; set; }

        public LiveEntry(DateTime time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
