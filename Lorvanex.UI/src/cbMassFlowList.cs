/*
 * Maps key 1 to kg/h and key 2 to lbs/h, so the keys start at 1.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbMassFlowList : Dictionary<int, string> {
        public cbMassFlowList() {
            Add(1, "kg/h");
            Add(2, "lbs/h");
        }
    }
}
