/*
 * Maps link rows that pair a variable with the PID returning it.
 */
namespace Jalrevio.Scanner.NeroSimple.Core.Models
{
    public class Rel_PID_Variable
    {
        public int Variable_Id { get; set; }

        public int PID_Id { get; set; }
    }
}
