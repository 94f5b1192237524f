/*
 * Lists the two Modbus modes as text, with ASCII at index 0 and RTU at index 1.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbModbusModeList : List<string> {
        public cbModbusModeList() {
            Add("ASCII");
            Add("RTU");
        }
    }
}
