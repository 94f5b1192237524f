using System.Collections.Generic;

namespace Lorvanex.UI {
    /// <summary>
    /// Maps key 1 to m/s and key 2 to ft/s, so the keys start at 1.
    /// </summary>
    public class cbVelocityList : Dictionary<int, string> {
        public cbVelocityList() {
            Add(1, "m/s");
            Add(2, "ft/s");
        }
    }
}
