/*
 * Lists the spacing values 1 and 2 as text, in ascending order.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbRegisterSpacingList : List<string> {
        public cbRegisterSpacingList() {
            Add("1");
            Add("2");
        }
    }
}
