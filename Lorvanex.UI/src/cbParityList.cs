/*
 * Holds three localized resource strings, and the order they are added in sets each one's index, 0
 * to 2.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbParityList : List<string> {
        public cbParityList() {
            Add(Properties.Resources.ComboBox41);
            Add(Properties.Resources.ComboBox42);
            Add(Properties.Resources.ComboBox43);
        }
    }
}
