/*
 * Holds one variable's read result: a numeric value, raw text or a dictionary of flags, each null
 * until set.
 */
using System.Collections.Generic;

namespace Jalrevio.Scanner.NeroSimple.Core.Models
{
    public class VariableReading
    {
        public bool isPlottable { get; set; }

        public double? value { get; set; }

        public string stringDump { get; set; }

        public Dictionary<int, bool> returnedDict { get; set; }

        public VariableReading()
        {
            this.value = null;
            this.stringDump = null;
            this.returnedDict = null;
        }
    }
}
