/*
 * Holds three localized resource strings in a fixed order, so each entry's index, 0 to 2, follows
 * the order they are added.
 */
using System.Collections.Generic;

namespace Lorvanex.UI
{
    public class cbTempInputTypeList : List<string>
    {
        public cbTempInputTypeList()
        {
            Add(Properties.Resources.ComboBox66);
            Add(Properties.Resources.ComboBox67);
            Add(Properties.Resources.ComboBox68);
        }
    }
}
