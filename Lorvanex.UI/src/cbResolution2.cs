/*
 * Holds the same two entries in the same order as cbResolution: 16 bit and then 32 bit.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbResolution2 : List<string> {
        public cbResolution2() {
            Add("16 bit");
            Add("32 bit");
        }
    }
}
