/*
 * Lists 16 bit and then 32 bit, the reverse of the order in cbDCSRegisterSizeList.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbResolution : List<string> {
        public cbResolution() {
            Add("16 bit");
            Add("32 bit");
        }
    }
}
