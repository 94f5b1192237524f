/*
 * Lists two register sizes as text, 32 bit first and then 16 bit.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbDCSRegisterSizeList : List<string> {
        public cbDCSRegisterSizeList() {
            Add("32 bit");
            Add("16 bit");
        }
    }
}
