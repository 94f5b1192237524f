/*
 * Holds three localized resource strings in a fixed order, so each entry's index, 0 to 2, follows
 * the order they are added.
 */
using System.Collections.Generic;

namespace Lorvanex.UI
{
    public class cbPressInputTypeList : List<string>
    {
        public cbPressInputTypeList()
        {
            Add(Properties.Resources.ComboBox63);
            Add(Properties.Resources.ComboBox64);
            Add(Properties.Resources.ComboBox65);
        }
    }
}
