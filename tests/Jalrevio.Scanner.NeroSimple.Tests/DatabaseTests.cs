/*
 * Checks lookups against the bundled database through the shared CoreStartup.Database instance:
 * variables by id, the PID behind a variable, the variables a set of PIDs produces, and
 * trouble-code descriptions. The expected values are the stored rows themselves, so these tests
 * fail whenever the bundled data changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrevio.Scanner.NeroSimple.Core;
using Xunit;

namespace Jalrevio.Scanner.NeroSimple.Tests
{
    /// <summary>
    /// Reads the bundled database through CoreStartup.Database, as the jobs do. The context copies
    /// ScannerDBe.db3 from Core's resources to LocalApplicationData/obdiiScanner.db3 when the file
    /// is missing. The tests run in an English (non-pt) culture, so the English columns are read.
    /// </summary>
    public class DatabaseTests
    {
        [Fact]
        public async Task FetchesVariableById()
        {
            var coolant = await CoreStartup.Database.fetchVariable(5);

            Assert.NotNull(coolant);
            Assert.Equal(5, coolant.Variable_Id);
            Assert.Equal("Engine coolant temperature", coolant.Var_Desc);
            Assert.Equal("°C", coolant.Eng_Unit);
            Assert.Equal(1, coolant.Formula_Id);
            // Coolant has a formula but no interpretation, and Interpretation_Id comes back as
            // null, not 0; the bitmap rows below show 0 is a distinct stored value.
            Assert.Null(coolant.Interpretation_Id);
            Assert.Equal(-40f, coolant.Min);
            Assert.Equal(215f, coolant.Max);
            Assert.True(coolant.Is_Plottable);

            var o2Voltage = await CoreStartup.Database.fetchVariable(20);
            Assert.Equal(8, o2Voltage.Formula_Id);
            Assert.Equal("V", o2Voltage.Eng_Unit);

            // The support bitmaps listAvailableVariablesAsync reads.
            Assert.Equal(0, (await CoreStartup.Database.fetchVariable(0)).Interpretation_Id);
            // Each bitmap variable carries its own interpretation id: 0, 10, 11 and 14 for
            // variables 0, 40, 88 and 127.
            Assert.Equal(10, (await CoreStartup.Database.fetchVariable(40)).Interpretation_Id);
            Assert.Equal(11, (await CoreStartup.Database.fetchVariable(88)).Interpretation_Id);
            Assert.Equal(14, (await CoreStartup.Database.fetchVariable(127)).Interpretation_Id);

            var rpmPid = await CoreStartup.Database.fetchPIDFromVarId(12);
            // Variable 12 maps to PID 0x0C, whose answer has 2 data bytes.
            Assert.Equal(0x0C, rpmPid.PID_Id);
            Assert.Equal(2, rpmPid.Returned_Bytes);
        }

        [Fact]
        public async Task FetchesVariablesOfPIDs()
        {
            var variables = await CoreStartup.Database.fetchVariablesFromPIDs(new List<int> { 5, 12, 20 });

            // One PID can yield more than one variable: three PIDs give four variables, and 21 is
            // not among the inputs.
            Assert.Equal(new[] { 5, 12, 20, 21 }, variables.Select(v => v.Variable_Id).OrderBy(id => id).ToArray());
        }

        [Fact]
        public async Task FetchesTroubleCodeDescriptions()
        {
            var known = await CoreStartup.Database.fetchDTCFromCode("P0133");
            Assert.Equal("P0133", known.DTC_Code);
            Assert.Equal("O2 Sensor Circuit Slow Response (Bank 1 Sensor 1)", known.DTC_Desc);

            // A code missing from the database still returns an object carrying the requested code
            // and a fixed description, so callers need no null check.
            var unknown = await CoreStartup.Database.fetchDTCFromCode("P1234");
            Assert.Equal("P1234", unknown.DTC_Code);
            Assert.Equal("Description not found", unknown.DTC_Desc);
        }
    }
}
