/*
 * Turns one comma-separated text line into a set of readings: eleven float measurements followed
 * by four integer fields, taken by position.
 */
using System;
using System.Globalization;

namespace Lorvanex.UI
{
    public class DemoDashboardData
    {
        public float Velocity;
        public float ActualVolumeFlow;
        public float StandardVolumeFlow;
        public float MassFlow;
        public float TotalMass;
        public float VelocityOfSound;
        public float Pressure;
        public float Temperature;
        public float TotalActualVolume;
        public float TotalStandardVolume;
        public float Density;
        public int QOS1;
        public int QOS2;
        public int Alarm1;
        public int Alarm2;

        /// <summary>
        /// Fields must appear in field declaration order. Fewer than 15 throws
        /// IndexOutOfRangeException, and any extra fields are ignored. The split is a plain comma
        /// split with no handling of quoted fields.
        /// </summary>
        public static DemoDashboardData FromCsv(string csvLine)
        {
            var values = csvLine.Split(',');

            // Invariant culture means a '.' decimal point regardless of the machine's locale. The
            // last four fields must be whole numbers, so "1.0" there throws FormatException. For
            // example, a line starting "2.5,10" gives Velocity 2.5 and ActualVolumeFlow 10.
            var diagData = new DemoDashboardData()
            {
                Velocity = Convert.ToSingle(values[0], CultureInfo.InvariantCulture),
                ActualVolumeFlow = Convert.ToSingle(values[1], CultureInfo.InvariantCulture),
                StandardVolumeFlow = Convert.ToSingle(values[2], CultureInfo.InvariantCulture),
                MassFlow = Convert.ToSingle(values[3], CultureInfo.InvariantCulture),
                TotalMass = Convert.ToSingle(values[4], CultureInfo.InvariantCulture),
                VelocityOfSound = Convert.ToSingle(values[5], CultureInfo.InvariantCulture),
                Pressure = Convert.ToSingle(values[6], CultureInfo.InvariantCulture),
                Temperature = Convert.ToSingle(values[7], CultureInfo.InvariantCulture),
                TotalActualVolume = Convert.ToSingle(values[8], CultureInfo.InvariantCulture),
                TotalStandardVolume = Convert.ToSingle(values[9], CultureInfo.InvariantCulture),
                Density = Convert.ToSingle(values[10], CultureInfo.InvariantCulture),
                QOS1 = Convert.ToInt32(values[11], CultureInfo.InvariantCulture),
                QOS2 = Convert.ToInt32(values[12], CultureInfo.InvariantCulture),
                Alarm1 = Convert.ToInt32(values[13], CultureInfo.InvariantCulture),
                Alarm2 = Convert.ToInt32(values[14], CultureInfo.InvariantCulture)
            };

            return diagData;
        }

    }
}
