/*
 * Maps keys 1 and 2 to labels built by putting the character º and a space in front of localized
 * resource strings.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbTemperatureUnitList : Dictionary<int, string> {
        public cbTemperatureUnitList() {
            Add(1, "º " + Properties.Resources.ComboBox1);
            Add(2, "º " + Properties.Resources.ComboBox2);
        }
    }
}
