/*
 * Maps the PID table: an id and description, with an optional returned-byte count and delay in
 * milliseconds.
 */
using SQLite;

namespace Jalrevio.Scanner.NeroSimple.Core.Models
{
    public class PID
    {
        [PrimaryKey]
        public int PID_Id { get; set; }

        [NotNull]
        public string PID_Desc { get; set; }

        public int? Returned_Bytes { get; set; }

        public int? Required_Delay_ms { get; set; }
    }
}
