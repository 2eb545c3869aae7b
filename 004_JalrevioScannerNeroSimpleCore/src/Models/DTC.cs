namespace Jalrevio.Scanner.NeroSimple.Core.Models
{
    /// <summary>
    /// Mapper for DTCs table
    /// </summary>
    public class DTC
    {
		/// <summary>
		/// Columns are filled from the DTCs table query; DTC_Desc holds the English or Portuguese
		/// text chosen by the query.
		/// </summary>
		public int DTC_Id { get; set; }
		public string Make { get; set; }
		public string DTC_Code { get; set; }
		public string DTC_Desc { get; set; }
    }
}
