/*
 * Collects timestamped float samples for one named variable, updates its maximum, minimum and
 * average on every add, and raises OnValuesChanged after each add or clear so listeners can
 * refresh.
 */
using System;
using System.Linq;
using Telerik.Windows.Data;

namespace Lorvanex.UI
{
    public class LiveDataVariableNew
    {
        public event ValuesChangedHandler OnValuesChanged;
        public delegate void ValuesChangedHandler(object sender, EventArgs e);


        /// <summary>
        /// Running total, so the average needs no re-summing; Clear resets it with the collection.
        /// </summary>
        private float sum = 0;


        public string name { get; set; }
        public int address { get; set; }
        public float maxValue { get; set; }
        public float minValue { get; set; }
        public float average { get; set; }
        public RadObservableCollection<LiveEntry> values { get; set; }



        public LiveDataVariableNew(string name, int address)
        {
            this.name = name;
            this.address = address;
            values = new RadObservableCollection<LiveEntry>();
            maxValue = 0;
            minValue = 0;
            average = 0;

        }

        public void AddNextValue(DateTime time, float value)
        {
            values.Add(new LiveEntry(time, value));
            sum += value;

            // Max and Min rescan all entries on each add, e.g. values 3, 7, 5 give max 7, min 3.
            maxValue = values.Max(entry => entry.value);
            minValue = values.Min(entry => entry.value);


            // Count is at least one after the add; sum 15 over 3 entries gives 5.
            average = sum / values.Count;
            OnValuesChanged?.Invoke(this, new EventArgs());
        }

        public void Clear()
        {
            values.Clear();
            sum = 0;
            maxValue = 0;
            minValue = 0;
            average = 0;
            OnValuesChanged?.Invoke(this, new EventArgs());
        }

    }
}
