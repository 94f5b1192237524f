using System.Collections.Generic;

namespace Lorvanex.UI {
    /// <summary>
    /// Maps key 1 to m³/h and key 2 to MMCFD, so the keys start at 1.
    /// </summary>
    public class cbVolumeFlowList : Dictionary<int, string> {
        public cbVolumeFlowList() {
            Add(1, "m³/h");
            Add(2, "MMCFD");
        }
    }
}
