/*
 * Lists two transducer type codes as text, with TFS first and then TCV.
 */
using System.Collections.Generic;

namespace Lorvanex.UI {
    public class cbTransducerType : List<string> {
        public cbTransducerType() {
            Add("TFS");
            Add("TCV");
        }
    }
}
