/*
 * Holds three localized resource strings, at indexes 0 to 2 in the order added.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
	public class cbChirpPatternList : List<string> {
		public cbChirpPatternList() {
			Add(Properties.Resources.ComboBox48);
			Add(Properties.Resources.ComboBox49);
			Add(Properties.Resources.ComboBox50);
		}
	}
}
