/*
 * Maps keys 1 and 2 to density unit labels; adding a key a second time would make Add throw.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbDensityUnitList : Dictionary<int, string> {
        public cbDensityUnitList() {
            Add(1, "kg/m3");
            Add(2, "g/cm3");
        }
    }
}
