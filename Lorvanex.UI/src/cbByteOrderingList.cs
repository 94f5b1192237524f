/*
 * Lists four byte orderings as letter patterns, with DCBA at index 0 and ABCD at index 1.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbByteOrderingList : List<string> {
        public cbByteOrderingList() {
            Add("DCBA");
            Add("ABCD");
            Add("CDAB");
            Add("BADC");
        }
    }
}
