/*
 * Holds two localized resource strings at indexes 0 and 1, taken from different resource entries
 * than cbPolarity1List.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbPolarity2List : List<string> {
        public cbPolarity2List() {
            Add(Properties.Resources.ComboBox39);
            Add(Properties.Resources.ComboBox40);
        }
    }
}
