using System.Collections.Generic;

namespace Lorvanex.UI {
    /// <summary>
    /// Maps integer keys to localized resource strings. The keys are not continuous, so a key's
    /// value is not the entry's position.
    /// </summary>
    public class cbSystemConfigurationList : Dictionary<int, string> {
        public cbSystemConfigurationList() {
            Add(1, Properties.Resources.ComboBox3);
            Add(2, Properties.Resources.ComboBox4);
            Add(3, Properties.Resources.ComboBox5);
            Add(4, Properties.Resources.ComboBox6);
            // The second run of keys starts at 11, so keys 5 to 10 have no entry.
            Add(11, Properties.Resources.ComboBox3a);
            Add(12, Properties.Resources.ComboBox4a);
            Add(13, Properties.Resources.ComboBox5a);
            Add(14, Properties.Resources.ComboBox6a);
            Add(15, Properties.Resources.ComboBox7a);
        }
    }
}
