/*
 * Maps key 1 to kg and key 2 to lbs, so the keys start at 1, not 0.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbMassUnitList : Dictionary<int, string> {
        public cbMassUnitList() {
            Add(1, "kg");
            Add(2, "lbs");
        }
    }
}
