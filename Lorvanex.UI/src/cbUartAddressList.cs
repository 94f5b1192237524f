/*
 * Maps each address key to its display text: key 0 shows No printout, and keys 1 to 9 and 21 to 29
 * show their own number.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbUartAddressList : Dictionary<int, string> {
        public cbUartAddressList() {
            Add(0, "No printout");
            Add(1, "1");
            Add(2, "2");
            Add(3, "3");
            Add(4, "4");
            Add(5, "5");
            Add(6, "6");
            Add(7, "7");
            Add(8, "8");
            Add(9, "9");
            // The keys jump from 9 to 21, so the keys 10 to 20 have no entry.
            Add(21, "21");
            Add(22, "22");
            Add(23, "23");
            Add(24, "24");
            Add(25, "25");
            Add(26, "26");
            Add(27, "27");
            Add(28, "28");
            Add(29, "29");
        }
    }
}
