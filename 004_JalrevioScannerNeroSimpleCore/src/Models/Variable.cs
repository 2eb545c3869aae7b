/*
 * Maps a row of the Variable table; JalrevioSensorReader also builds sensor entries of this type
 * with negative ids.
 */
using SQLite;

namespace Jalrevio.Scanner.NeroSimple.Core.Models
{
    public class Variable
    {
        [PrimaryKey]
        public int Variable_Id { get; set; }

        [NotNull]
        public string Var_Desc { get; set; }

        public string Var_Desc_En { get; set; }

        public float? Min { get; set; }

        public float? Max { get; set; }

        public string Eng_Unit { get; set; }

        public int? Formula_Id { get; set; }

        public int? Interpretation_Id { get; set; }

        public bool? Is_Plottable { get; set; }

        /// <summary>
        /// Equality uses Variable_Id alone, so two instances with different descriptions or limits
        /// still compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (((Variable)obj).Variable_Id == this.Variable_Id)
                return true;

            return false;
        }
    }
}
