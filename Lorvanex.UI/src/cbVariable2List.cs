/*
 * Holds twelve localized resource strings, ComboBox27 through ComboBox38, the same count as
 * cbVariable1List but from separate resource entries.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbVariable2List : List<string> {
        public cbVariable2List() {
            // Adding a line here or changing the order moves the index, 0 to 11, of every entry
            // after it.
            Add(Properties.Resources.ComboBox27);
            Add(Properties.Resources.ComboBox28);
            Add(Properties.Resources.ComboBox29);
            Add(Properties.Resources.ComboBox30);
            Add(Properties.Resources.ComboBox31);
            Add(Properties.Resources.ComboBox32);
            Add(Properties.Resources.ComboBox33);
            Add(Properties.Resources.ComboBox34);
            Add(Properties.Resources.ComboBox35);
            Add(Properties.Resources.ComboBox36);
            Add(Properties.Resources.ComboBox37);
            Add(Properties.Resources.ComboBox38);
        }
    }
}
