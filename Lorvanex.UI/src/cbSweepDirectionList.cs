/*
 * Holds two localized resource strings, at indexes 0 and 1 in the order added.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbSweepDirectionList : List<string> {
        public cbSweepDirectionList() {
            Add(Properties.Resources.ComboBox46);
            Add(Properties.Resources.ComboBox47);
        }
    }
}
