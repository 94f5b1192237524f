/*
 * Holds two localized resource strings: the first one added sits at index 0 and the second at
 * index 1.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbChirpPreprocessingList : List<string> {
        public cbChirpPreprocessingList() {
            Add(Properties.Resources.ComboBox61);
            Add(Properties.Resources.ComboBox62);
        }
    }
}
