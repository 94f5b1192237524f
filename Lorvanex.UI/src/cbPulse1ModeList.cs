/*
 * Holds three localized resource strings, at indexes 0 to 2 in the order added, taken from
 * separate entries from cbPulse2ModeList.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbPulse1ModeList : List<string> {
        public cbPulse1ModeList() {
            Add(Properties.Resources.ComboBox7);
            Add(Properties.Resources.ComboBox8);
            Add(Properties.Resources.ComboBox9);
        }
    }
}
