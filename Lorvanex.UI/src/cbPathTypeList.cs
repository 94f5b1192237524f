/*
 * Maps keys 1 and 3 to Single and Dual; key 2 has no entry.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbPathTypeList : Dictionary<int, string> {
        public cbPathTypeList() {
            Add(1, "Single");
            Add(3, "Dual");
        }
    }
}
