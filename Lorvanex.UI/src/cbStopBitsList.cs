/*
 * Lists the stop bit counts 1 and 2 as text, in that order.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbStopBitsList : List<string> {
        public cbStopBitsList() {
            Add("1");
            Add("2");
        }
    }
}
