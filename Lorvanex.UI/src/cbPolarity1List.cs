/*
 * Holds two localized resource strings at indexes 0 and 1, taken from different resource entries
 * than cbPolarity2List.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbPolarity1List : List<string> {
        public cbPolarity1List() {
            Add(Properties.Resources.ComboBox22);
            Add(Properties.Resources.ComboBox23);
        }
    }
}
