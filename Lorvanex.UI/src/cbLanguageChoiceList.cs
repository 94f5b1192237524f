using System.Collections.Generic;

namespace Lorvanex.UI {
    /// <summary>
    /// Keys run 0 to 3 in the order the languages are added; the key, not the label, is the stored
    /// language choice.
    /// </summary>
    public class cbLanguageChoiceList : Dictionary<int, string> {
        public cbLanguageChoiceList() {
            Add(0, "English");
            Add(1, "Español");
            Add(2, "Pусский");
            Add(3, "Français");
        }
    }
}
