/*
 * Holds four localized resource strings in a fixed order, so an entry's index, 0 to 3, tells which
 * resource it came from.
 */
using System.Collections.Generic;

namespace Lorvanex.UI
{
    public class cbHARTPressureInputList : List<string>
    {
        public cbHARTPressureInputList()
        {
            Add(Properties.Resources.ComboBox69);
            Add(Properties.Resources.ComboBox70);
            Add(Properties.Resources.ComboBox71);
            Add(Properties.Resources.ComboBox72);
        }
    }
}
