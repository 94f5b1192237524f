/*
 * Holds three localized resource strings, and the order they are added in sets each one's index, 0
 * to 2.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbTrigSignalList : List<string> {
        public cbTrigSignalList() {
            Add(Properties.Resources.ComboBox58);
            Add(Properties.Resources.ComboBox59);
            Add(Properties.Resources.ComboBox60);
        }
    }
}
