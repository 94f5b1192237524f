/*
 * Holds three localized resource strings, at indexes 0 to 2 in the order added, taken from
 * separate entries from cbPulse1ModeList.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbPulse2ModeList : List<string> {
        public cbPulse2ModeList() {
            Add(Properties.Resources.ComboBox24);
            Add(Properties.Resources.ComboBox25);
            Add(Properties.Resources.ComboBox26);
        }
    }
}
