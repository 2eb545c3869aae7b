/*
 * Holds DTC items in an observable collection, labelled by a long and a short name; adding or
 * removing items raises change notifications.
 */
using System.Collections.ObjectModel;
using Jalrevio.Scanner.NeroSimple.Core.Models;

namespace Jalrevio.Scanner.NeroSimple.Models
{
    public class GroupedDTC : ObservableCollection<DTC>
    {
        public string LongName { get; set; }

        public string ShortName { get; set; }
    }
}
