/*
 * Holds twelve localized resource strings, ComboBox10 through ComboBox21, and the order they are
 * added in fixes each entry's index from 0 to 11.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbVariable1List : List<string> {
        public cbVariable1List() {
            // Adding a line here or changing the order moves the index of every entry after it.
            Add(Properties.Resources.ComboBox10);
            Add(Properties.Resources.ComboBox11);
            Add(Properties.Resources.ComboBox12);
            Add(Properties.Resources.ComboBox13);
            Add(Properties.Resources.ComboBox14);
            Add(Properties.Resources.ComboBox15);
            Add(Properties.Resources.ComboBox16);
            Add(Properties.Resources.ComboBox17);
            Add(Properties.Resources.ComboBox18);
            Add(Properties.Resources.ComboBox19);
            Add(Properties.Resources.ComboBox20);
            Add(Properties.Resources.ComboBox21);
        }
    }
}
