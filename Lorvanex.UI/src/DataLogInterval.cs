/*
 * Fills a string list with five interval values, from 2000 up to 10000 in steps of 2000, in
 * ascending order.
 */
using System.Collections.Generic;

namespace Lorvanex.UI
{
    public class DataLogInterval : List<string>
    {
        public DataLogInterval()
        {
            Add("2000");
            Add("4000");
            Add("6000");
            Add("8000");
            Add("10000");
        }
    }
}
