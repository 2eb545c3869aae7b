/*
 * Pairs a boolean flag with a message string, with no behaviour of its own.
 */
namespace Jalrevio.Scanner.NeroSimple.ViewModels.SubViewModels
{
    public class BooleanAndMessage
    {
        public bool Flag { get; set; }
        public string Message { get; set; }
    }
}
