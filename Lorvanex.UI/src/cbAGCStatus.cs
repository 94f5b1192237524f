/*
 * Holds two localized resource strings, at indexes 0 and 1 in the order added.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbAGCStatus : List<string> {
        public cbAGCStatus() {
            Add(Properties.Resources.ComboBox44);
            Add(Properties.Resources.ComboBox45);
        }
    }
}
