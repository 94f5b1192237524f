/*
 * Holds the fields read from a license file and works out, from the current UTC time, how many
 * whole days remain and whether the license counts as valid.
 */
using System;

namespace Lorvanex.UI
{
    public class License
    {
        public enum AccessLevels
        {
            Basic = 0,
            Operator = 1,
            Service = 2,
            Internal = 3
        }

        public enum CalboxModes
        {
            No = 0,
            Yes = 1
        }

        public enum HealthCheckModes
        {
            No = 0,
            Yes = 1
        }

        public string Customer { get; set; }

        public DateTime StartDate { private get; set; }
        public DateTime EndDate { get; set; }

        public AccessLevels AccessLevel { get; set; }

        public string[] SerialNumbers { get; set; }

        public CalboxModes CalboxMode { get; set; }

        public HealthCheckModes HealthCheckMode { get; set; }

        public int DaysRemaining
        {
            get
            {
                TimeSpan Difference;
                Difference = EndDate - DateTime.UtcNow;
                // TimeSpan.Days truncates toward zero, so 23 hours left gives 0, and 23 hours past
                // EndDate also gives 0.
                return Difference.Days;
            }
        }

        public bool IsValid
        {
            get
            {
                // True when StartDate lies in the future or DaysRemaining is zero or more; because
                // of the truncation above, a license up to just under one day past EndDate still
                // counts.
                return ( StartDate > DateTime.UtcNow || !(DaysRemaining < 0));
            }
        }
    }
}
