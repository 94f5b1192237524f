/*
 * Maps the keys 1 to 4, with no gaps, to pressure unit labels, from BarA up to kg/cm² Abs.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbPressureUnitList : Dictionary<int, string> {
        public cbPressureUnitList() {
            Add(1, "BarA");
            Add(2, "kPaA");
            Add(3, "psiA");
            Add(4, "kg/cm² Abs");
        }
    }
}
