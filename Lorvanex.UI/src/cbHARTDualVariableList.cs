/*
 * Holds four localized resource strings in a fixed order, so an entry's index, 0 to 3, tells which
 * resource it came from.
 */
using System.Collections.Generic;

namespace Lorvanex.UI
{
    public class cbHARTDualVariableList : List<string>
    {
        public cbHARTDualVariableList()
        {
            Add(Properties.Resources.ComboBox77);  
            Add(Properties.Resources.ComboBox78);
            Add(Properties.Resources.ComboBox79);
            Add(Properties.Resources.ComboBox80);
        }
    }
}
