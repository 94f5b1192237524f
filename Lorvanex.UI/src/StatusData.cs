/*
 * Carries one Status table row between DataLayer and its callers.
 */
using System.Data.SQLite;

namespace Lorvanex.UI
{
    public class StatusData
    {
        public int Id { get; set; }
        public int SlaveId { get; set; }
        public int CommPort { get; set; }
    }
}
