using Jalrevio.Scanner.NeroSimple.Core.Devices;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Core.ModuleDiag
{
    public enum OBDModeEnum
    {
        defaultMode = 0,
        readVariableMode = 1,
    }

    public interface IModuleDiag
    {
        /// <summary>
        /// responsible for the communication with the onboard OBD diagnostics device
        /// </summary>
        ELM327Controller elm327Controller { get; set; }

        int protocolFoundNumber { get; }

        string protocolFoundName { get; }
        string lastResponse { get; }

        /// <summary>
        /// some ELM327's (usually the original ones) implement both protocols S1 (OBD-II) and S22 (UDS).
        /// This method is supposed to be used to change back and forth from protocol S1 to S22 mode. 
        /// For further information you can refer to the ISO14230-2 specification.
        /// </summary>
        /// <param name="obdModeEnum"></param>
        /// <returns></returns>
        Task setOBDMode(OBDModeEnum obdModeEnum);

        Task<bool> connectToECU();

        Task<List<Variable>> listAvailableVariablesAsync();

        /// <summary>
        /// current is the OBD service prefix and defaults to "01".
        /// </summary>
        Task<VariableReading> readVariableValue(Variable variable, string current = "01");

        Task<Dictionary<string, string>> readDTC(bool searchPendingDTCs = true);

        Task clearDTC();
    }
}
