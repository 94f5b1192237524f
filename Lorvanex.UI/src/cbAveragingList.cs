/*
 * Holds four localized resource strings in a fixed order, so each entry's index, 0 to 3, follows
 * that order.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
	public class cbAveragingList : List<string> {
		public cbAveragingList() {
			Add(Properties.Resources.ComboBox54);
			Add(Properties.Resources.ComboBox55);
			Add(Properties.Resources.ComboBox56);
			Add(Properties.Resources.ComboBox57);
		}
	}
}
