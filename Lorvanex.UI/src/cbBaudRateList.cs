/*
 * Lists six baud rate values as text, ascending from 2400 to 57600, so index 0 is the slowest.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbBaudRateList : List<string> {
        public cbBaudRateList() {
            Add("2400");
            Add("4800");
            Add("9600");
            Add("19200");
            Add("38400");
            Add("57600");
        }
    }
}
