/*
 * Lists the data bit counts 7 and 8 as text, in that order.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbDataBitsList : List<string> {
        public cbDataBitsList() {
            Add("7");
            Add("8");
        }
    }
}
