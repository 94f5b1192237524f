/*
 * Maps key 1 to Sm³/h and key 2 to MMSCFD, so the keys start at 1.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbStandardVolumeFlowList : Dictionary<int, string> {
        public cbStandardVolumeFlowList() {
            Add(1, "Sm³/h");
            Add(2, "MMSCFD");
        }
    }
}
