/*
 * Maps key 1 to Sm³ and key 2 to MMSCF, so the keys start at 1.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbStandardVolumeUnitList : Dictionary<int, string> {
        public cbStandardVolumeUnitList() {
            Add(1, "Sm³");
            Add(2, "MMSCF");
        }
    }
}
