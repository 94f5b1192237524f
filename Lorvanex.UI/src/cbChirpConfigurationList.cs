/*
 * Holds three localized resource strings, and the order they are added in sets each one's index, 0
 * to 2.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbChirpConfigurationList : List<string> {
        public cbChirpConfigurationList() {
            Add(Properties.Resources.ComboBox51);
            Add(Properties.Resources.ComboBox52);
            Add(Properties.Resources.ComboBox53);
        }
    }
}
