/*
 * Holds four localized resource strings in a fixed order, so an entry's index, 0 to 3, tells which
 * resource it came from.
 */
using System.Collections.Generic;

namespace Lorvanex.UI
{
    public class cbHARTTemperatureInputList : List<string>
    {
        public cbHARTTemperatureInputList()
        {
            Add(Properties.Resources.ComboBox73);
            Add(Properties.Resources.ComboBox74);
            Add(Properties.Resources.ComboBox75);
            Add(Properties.Resources.ComboBox76);
        }
    }
}
