using System.Collections.Generic;

namespace Lorvanex.UI {
    /// <summary>
    /// Maps key 1 to m³ and key 2 to MMCF, so the keys start at 1.
    /// </summary>
    public class cbVolumeUnitList : Dictionary<int, string> {
        public cbVolumeUnitList() {
            Add(1, "m³");
            Add(2, "MMCF");
        }
    }
}
