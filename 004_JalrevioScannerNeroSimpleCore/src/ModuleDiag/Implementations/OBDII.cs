/*
 * Drives an OBD-II session through an ELM327 adapter: it opens the link, detects the bus protocol,
 * reads and clears trouble codes, lists the PIDs the vehicle supports and reads and decodes single
 * variables. connectToECU must run before readDTC, since the protocol number it stores picks the
 * DTC parser; with the default of 0 no parser runs and readDTC returns an empty dictionary.
 * Variable reads look up the PID and reply size in CoreStartup.Database, build a mode-plus-PID
 * request and strip the echo from the reply. They then decode the bytes with a numeric formula, a
 * named interpretation method or a plain byte dump. Every exchange stores the adapter's raw text
 * in lastResponse, so callers can show exactly what came back.
 */
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Core.Devices;

namespace Jalrevio.Scanner.NeroSimple.Core.ModuleDiag.Implementations
{

    /// <summary>
    /// Implements IModuleDiag for ECUs that speak standard OBD-II; all state is the adapter
    /// reference, the detected protocol number and the last raw reply.
    /// </summary>
    public class OBDII : IModuleDiag
    {
        public OBDModeEnum OBDMode;

        /// <summary>
        /// Adapter used for every exchange; it must be assigned before any method runs, since each
        /// one dereferences it without a null check.
        /// </summary>
        public ELM327Controller elm327Controller { get; set; }

        /// <summary>
        /// Set by connectToECU from the ATDPN reply (for example 6 for CAN 11-bit at 500 kbaud), or
        /// -1 when that reply cannot be parsed; readDTC branches on it.
        /// </summary>
        public int protocolFoundNumber { get; set; }

        /// <summary>
        /// A lookup table of ELM327 OBDII protocol numbers to their names. 
        /// You can use the ATDP or ATDPN ELM commands to retrieve the protocol name. ATDPN will return the number, ATDP will return the name.
        /// </summary>
        private Dictionary<int, string> lookupTableOBDProtocols = new Dictionary<int, string>()
        {
            {0, "Automatic"},
            {1, "SAE J1850 PWM (41.6 kbaud)"},
            {2, "SAE J1850 VPW (10.4 kbaud)"},
            {3, "ISO 9141-2 (5 baud init)"},
            {4, "ISO 14230-4 KWP (5 baud init)"},
            {5, "ISO 14230-4 KWP (fast init)"},
            {6, "ISO 15765-4 CAN (11 bit ID, 500 kbaud)"},
            {7, "ISO 15765-4 CAN (29 bit ID, 500 kbaud)"},
            {8, "ISO 15765-4 CAN (11 bit ID, 250 kbaud)"},
            {9, "ISO 15765-4 CAN (29 bit ID, 250 kbaud)"},
            {10, "SAE J1939 CAN (29 bit ID, 250 kbaud)"},
            {11, "Custom CAN"},
            {12, "Custom CAN2" }
        };

        /// <summary>
        /// Maps protocolFoundNumber to the table text; -1, or any value above 12, gives "Protocol
        /// not found".
        /// </summary>
        public string protocolFoundName
        {
            get
            {
                try
                {
                    if (lookupTableOBDProtocols.ContainsKey(protocolFoundNumber))
                    {
                        return lookupTableOBDProtocols[protocolFoundNumber];
                    }
                    else
                    {
                        return "Protocol not found";
                    }
                }
                catch (Exception)
                {
                    return "Protocol not found";
                }
            }
        }

        /// <summary>
        /// Raw adapter text of the latest exchange: the bare reply after readDTC or clearDTC, the
        /// command plus a newline plus the reply after readVariableValue, and the concatenation of
        /// all four bitmap reads after listAvailableVariablesAsync.
        /// </summary>
        public string lastResponse { get; private set; }

        public OBDII()
        {

        }

        /// <summary>
        /// Sets the ECU to conduct all the exchanges in a way a module that communicates using the OBDII standard expects: quickly and directly. 
        /// </summary>
        /// <returns></returns>
        public async Task setOBDMode(OBDModeEnum obdModeEnum)
        {
            // Only readVariableMode selects the longer read-variable timings; every other enum
            // value falls to the default timings.
            if (obdModeEnum == OBDModeEnum.readVariableMode)
            {
                // The speed option comes from the controller, so the same mode call gives
                // different timeouts on NORMAL and SLOW adapters.
                await SetOBDReadVariableModeToELM(elm327Controller.ResponseReadingSpeedOption);
            }
            else
            {
                await SetOBDDefaultModeToELM(elm327Controller.ResponseReadingSpeedOption);
            }
        }

        /// <summary>
        /// With ReadStreamTimeout at -1 the reads rely on the adapter's own timing. ATST32 sets the
        /// adapter timeout in 4 ms steps (0x32 = 50, about 200 ms). ATAT2 makes adaptive timing
        /// aggressive in NORMAL, while SLOW turns it off with ATAT0 and waits 100 ms so the adapter
        /// settles before the next command. Any other speed option sends nothing.
        /// </summary>
        private async Task SetOBDDefaultModeToELM(ELM327ResponseReadingSpeedOption readingSpeedOption)
        {
            if (readingSpeedOption == ELM327ResponseReadingSpeedOption.NORMAL)
            {
                elm327Controller.ReadStreamTimeout = -1;
                await elm327Controller.sendMessageAsync("atst32");
                await elm327Controller.sendMessageAsync("atat2");
            }
            else if (readingSpeedOption == ELM327ResponseReadingSpeedOption.SLOW)
            {
                elm327Controller.ReadStreamTimeout = -1;
                await elm327Controller.sendMessageAsync("atst32");
                await elm327Controller.sendMessageAsync("atat0");
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// Read-variable mode trades latency for reliability. NORMAL uses a 400 ms stream timeout
        /// and ATST16 (0x16 = 22 steps, about 88 ms). SLOW uses 3000 ms and ATST64 (0x64 = 100
        /// steps, about 400 ms).
        /// </summary>
        private async Task SetOBDReadVariableModeToELM(ELM327ResponseReadingSpeedOption readingSpeedOption)
        {
            // As in the default mode, a speed option that is neither NORMAL nor SLOW leaves the
            // timeout and adapter settings as they were.
            if (readingSpeedOption == ELM327ResponseReadingSpeedOption.NORMAL)
            {
                elm327Controller.ReadStreamTimeout = 400;
                await elm327Controller.sendMessageAsync("atst16");
            }
            else if (readingSpeedOption == ELM327ResponseReadingSpeedOption.SLOW)
            {
                elm327Controller.ReadStreamTimeout = 3000;
                await elm327Controller.sendMessageAsync("atst64");
            }
        }

        public async Task<bool> connectToECU()
        {
            // Default timing goes in before setupELM and before the "0100" probe, so the
            // connection attempt runs with the short default timeouts.
            await setOBDMode(OBDModeEnum.defaultMode);
            await elm327Controller.setupELM();

            var response = string.Empty;
            var counter = 0;
            // Sends mode 01 PID 00 until the reply no longer contains "UNABLE", which is the
            // adapter's way of saying it reached no ECU.
            do
            {
                if (counter > 0)
                {
                    // Back-off grows by one second per retry: 3000 ms before the second try, then
                    // 4000, 5000 and 6000 ms, so a failing connection waits 18 s over five
                    // attempts.
                    await System.Threading.Tasks.Task.Delay((1000 * counter) + 2000);
                }

                response = await elm327Controller.sendMessageAsync("0100");

                counter++;
                // Only a fifth reply that still says UNABLE gives up; a fifth success goes on.
                if (counter >= 5 && response.Contains("UNABLE"))
                {
                    return false;
                }

            } while (response.Contains("UNABLE"));

            // With automatic protocol search, the adapter puts a "SEARCHING..." line before the
            // data, so everything up to the first newline is dropped.
            if (response.Contains("SEARCHING"))
            {
                response = ModuleDiagTools.removeEndOfResponseChars(response.Substring(response.IndexOf("\n") + 1));
            }

            // ATDPN reports the active protocol as one hex digit, with an "A" before it when the
            // protocol was found by automatic search (for example "A6").
            var protocolResponse = await elm327Controller.sendMessageAsync("atdpn");

            var protocolFoundChar = GetCharDescribingProtocol(protocolResponse);

            byte protocolFoundNumber;

            // Parsed as hex so that the single digits A, B and C reach protocols 10, 11 and 12;
            // for "A6" the helper returns '6', which gives 6. The '\0' returned for an unexpected
            // length fails to parse and leads to -1 and false.
            if (byte.TryParse(protocolFoundChar.ToString(), System.Globalization.NumberStyles.HexNumber, null, out protocolFoundNumber))
            {
                this.protocolFoundNumber = protocolFoundNumber;
                // Success is reported as the adapter's ready flag rather than a plain true, so a
                // protocol can be recorded while the call still returns false.
                return elm327Controller.ready;
            }

            this.protocolFoundNumber = -1;
            return false;
        }

        /// <summary>
        /// Profiles the response from ATDPN. If the response has one char, return it, if it has two, return the second, if none of these cases apply, return a null terminated char.
        /// </summary>
        /// <param name="protocolDescriptionResponse">The response from ATDPN command.</param>
        /// <returns>The character describing the protocol that ATDPN returns.</returns>
        private char GetCharDescribingProtocol(string protocolDescriptionResponse)
        {
            // Trimmed with removeEndOfResponseChars before the length test, so only the protocol
            // text is counted.
            protocolDescriptionResponse = ModuleDiagTools.removeEndOfResponseChars(protocolDescriptionResponse);

            char protocolFoundChar;

            if (protocolDescriptionResponse.Length == 1)
            {
                protocolFoundChar = protocolDescriptionResponse[0];
            }
            else if (protocolDescriptionResponse.Length == 2)
            {
                protocolFoundChar = protocolDescriptionResponse[1];
            }
            else
            {
                protocolFoundChar = '\0';
            }

            return protocolFoundChar;
        }

        /// <summary>
        /// Returns null when the adapter reports an error, and an empty dictionary when no codes
        /// are found or protocolFoundNumber matches no branch (0, -1 or above 12).
        /// </summary>
        public async Task<Dictionary<string, string>> readDTC(bool searchPendingDTCs = true)
        {
            await setOBDMode(OBDModeEnum.defaultMode);

            var dtcCodeAndDescription = new Dictionary<string, string>();

            var message = string.Empty;

            // Mode 07 asks for pending codes and mode 03 for stored (confirmed) codes; both
            // replies are decoded the same way.
            if (searchPendingDTCs)
                message = "07";
            else
                message = "03";

            var response = await elm327Controller.sendMessageAsync(message);

            // Stored before the error check, so the raw text is still there for the caller when
            // null is returned.
            this.lastResponse = response;

            if (checkIfError(response))
            {
                return null;
            }

            response = ModuleDiagTools.removeEndOfResponseChars(response);

            // ISO 9141-2 replies carry no count byte, so only the echo is stripped before the
            // codes are decoded in pairs.
            if (protocolFoundNumber == 3)
            {
                dtcCodeAndDescription = await processDTCsFor9141OrOneLiners(response);
            }
            else if (protocolFoundNumber == 1 || protocolFoundNumber == 2)
            {
                // For J1850 (1, 2) and KWP (4, 5) both branches call the same parser, so line
                // breaks do not change how these replies are decoded.
                if (response.Contains("\r\n"))
                {
                    dtcCodeAndDescription = await processDTCsFor9141OrOneLiners(response);

                }
                else
                {
                    dtcCodeAndDescription = await processDTCsFor9141OrOneLiners(response);
                }
            }
            else if (protocolFoundNumber == 4 || protocolFoundNumber == 5)
            {
                if (response.Contains("\r\n"))
                {
                    dtcCodeAndDescription = await processDTCsFor9141OrOneLiners(response);
                }
                else
                {
                    dtcCodeAndDescription = await processDTCsFor9141OrOneLiners(response);
                }
            }
            else if (protocolFoundNumber >= 6 && protocolFoundNumber <= 12)
            {
                // CAN replies (6 to 12) longer than one frame arrive as several lines, while a
                // single frame keeps the echo and count byte on one line.
                if (response.Contains("\r\n"))
                {
                    dtcCodeAndDescription = await processDTCsForCANMultiLiners(response);

                }
                else
                {
                    dtcCodeAndDescription = await processDTCsForCANOneliners(response);

                }
            }


            return dtcCodeAndDescription;
        }

        /// <summary>
        /// Treats the first three characters as a header to remove. The regex also removes every
        /// line break that has a space before it, together with the next character and a colon (a
        /// frame index such as "1:"), and then any remaining bare line break. Byte 0 is taken as
        /// the mode echo and byte 1 as the code count, so a zero count returns an empty dictionary.
        /// A reply shorter than three characters, or one that yields fewer than two bytes, throws.
        /// </summary>
        public async Task<Dictionary<string, string>> processDTCsForCANMultiLiners(string response)
        {
            var firstChars = string.Format("{0}{1}{2}", response[0], response[1], response[2]);
            Dictionary<string, string> dtcCodeAndDescription = new Dictionary<string, string>();

            response = System.Text.RegularExpressions.Regex.Replace(response, "^" + firstChars + "| \r\n.:|\r\n", "").Trim();

            var byteList = new List<byte>(ModuleDiagTools.parseBytesFromString(response));

            if (byteList[1] != 0x00)
            {
                // Two removals take off the echo and the count, so pairs start at the first code
                // byte.
                byteList.RemoveAt(0);
                byteList.RemoveAt(0);
                dtcCodeAndDescription = await getDTCFromByteListInPairs(byteList);
            }
            return dtcCodeAndDescription;
        }

        /// <summary>
        /// Here the helper has already stripped the two-character echo, so byte 0 is the count; for
        /// example "43 01 01 23" gives [01, 01, 23], the count 1 is dropped, and [01, 23] decodes
        /// to P0123.
        /// </summary>
        public async Task<Dictionary<string, string>> processDTCsForCANOneliners(string response)
        {
            Dictionary<string, string> dtcCodeAndDescription = new Dictionary<string, string>();

            var byteList = getByteListFromStringAndPopFirstEqualElementOfEachLine(response);

            if (byteList.Count > 0 && byteList[0] != 0x00)
            {
                byteList.RemoveAt(0);
                dtcCodeAndDescription = await getDTCFromByteListInPairs(byteList);
            }
            return dtcCodeAndDescription;
        }

        /// <summary>
        /// Takes the reply's first two characters as an echo that starts every line. It removes
        /// that echo at the start and after each " \r\n", then drops any bare line breaks. For
        /// example, "43 01 33 00 00 \r\n43 02 34 00 00" becomes "01 33 00 00 02 34 00 00". A reply
        /// shorter than two characters throws.
        /// </summary>
        private List<byte> getByteListFromStringAndPopFirstEqualElementOfEachLine(string response)
        {
            var firstChars = string.Format("{0}{1}", response[0], response[1]);

            response = System.Text.RegularExpressions.Regex.Replace(response, "^" + firstChars + "| \r\n" + firstChars + "|\r\n", "").Trim();
            var byteList = new List<byte>(ModuleDiagTools.parseBytesFromString(response));
            return byteList;
        }

        /// <summary>
        /// Each two-byte pair becomes one code, and a last unpaired byte is ignored because maxLoop
        /// is rounded down to an even count.
        /// </summary>
        private async Task<Dictionary<string, string>> getDTCFromByteListInPairs(List<byte> byteList)
        {
            Dictionary<string, string> dtcCodeAndDescription = new Dictionary<string, string>();

            // Indexed by the first hex digit of the pair: its upper two bits choose P, C, B or U
            // and its lower two bits give the code's first digit.
            Dictionary<int, string> lookupTable = new Dictionary<int, string>()
            {
                {0, "P0"},
                {1, "P1"},
                {2, "P2"},
                {3, "P3"},
                {4, "C0"},
                {5, "C1"},
                {6, "C2"},
                {7, "C3"},
                {8, "B0"},
                {9, "B1"},
                {10, "B2"},
                {11, "B3"},
                {12, "U0"},
                {13, "U1"},
                {14, "U2"},
                {15, "U3"}
            };

            var maxLoop = byteList.Count % 2 == 0 ? byteList.Count : byteList.Count - 1;

            for (var i = 0; i < maxLoop; i += 2)
            {
                // All-zero pairs are padding in replies with a fixed number of code slots, so they
                // are skipped.
                if (!(byteList[i] == 0x00 && byteList[i + 1] == 0x00))
                {
                    // Worked example: bytes 0x41, 0x23 give "4123"; the digit 4 picks "C0" and the
                    // remaining "123" is appended, which gives C0123.
                    var encodedDtcCode = byteList[i].ToString("X2") + byteList[i + 1].ToString("X2");

                    var dtcCharNumber = int.Parse(encodedDtcCode[0].ToString(), System.Globalization.NumberStyles.HexNumber);

                    var dtcCode = lookupTable[dtcCharNumber] + encodedDtcCode.Substring(1);
                    var dtc = await CoreStartup.Database.fetchDTCFromCode(dtcCode);

                    // Dictionary.Add throws ArgumentException if the same code comes up twice in
                    // one reply, for example from two ECUs reporting the same fault.
                    dtcCodeAndDescription.Add(dtcCode, dtc.DTC_Desc);
                }
            }

            return dtcCodeAndDescription;
        }

        /// <summary>
        /// Used for every non-CAN protocol: the echo is stripped from each line and every remaining
        /// byte is read as a code pair, with no count byte; "43 01 33 00 00 00 00" gives only
        /// P0133.
        /// </summary>
        public async Task<Dictionary<string, string>> processDTCsFor9141OrOneLiners(string response)
        {
            Dictionary<string, string> dtcCodeAndDescription = new Dictionary<string, string>();

            var byteList = getByteListFromStringAndPopFirstEqualElementOfEachLine(response);

            if (byteList.Count > 0)
            {
                dtcCodeAndDescription = await getDTCFromByteListInPairs(byteList);
            }
            return dtcCodeAndDescription;
        }

        public async Task<List<Variable>> listAvailableVariablesAsync()
        {
            // Bitmap reads run with default timing; readVariableValue does not set a mode itself.
            await setOBDMode(OBDModeEnum.defaultMode);

            List<Variable> variablesSupportedPIDs = new List<Variable>();

            // Variable ids 0, 40, 88 and 127 are the same ids readVariableValue treats as support
            // bitmaps and merges across multi-line replies.
            variablesSupportedPIDs.Add(await CoreStartup.Database.fetchVariable(0));
            variablesSupportedPIDs.Add(await CoreStartup.Database.fetchVariable(40));
            variablesSupportedPIDs.Add(await CoreStartup.Database.fetchVariable(88));
            variablesSupportedPIDs.Add(await CoreStartup.Database.fetchVariable(127));

            var tmp = string.Empty;
            List<VariableReading> vrsList = new List<VariableReading>();
            foreach (Variable item in variablesSupportedPIDs)
            {
                var vr = await readVariableValue(item);
                // Each read overwrites lastResponse, so the texts are collected here and written
                // back once all four reads are done.
                tmp += this.lastResponse;
                // A null reading (no reply, an error or a negative response) drops that bitmap, so
                // its PIDs do not show up in the result.
                if (vr != null)
                {
                    vrsList.Add(vr);
                }
            }
            this.lastResponse = tmp;

            var pidsIndexes = new List<int>();

            foreach (var item in vrsList)
            {
                // Keeps only the PID numbers whose bit was set; each bitmap covers its own range
                // starting at 1, 33, 65 or 97, so the ranges do not overlap.
                var pidSupportedList = item.returnedDict.Where(kvp => kvp.Value).Select(kvp => kvp.Key).ToList();

                pidsIndexes.AddRange(pidSupportedList);
            }

            return await CoreStartup.Database.fetchVariablesFromPIDs(pidsIndexes);
        }

        /// <summary>
        /// Decodes one variable; the mode defaults to "01", and null means the adapter gave an
        /// empty, error or negative reply.
        /// </summary>
        public async Task<VariableReading> readVariableValue(Variable variable, string current = "01")
        {
            var basePID = await CoreStartup.Database.fetchPIDFromVarId(variable.Variable_Id);

            // Mode, PID as two hex digits and Returned_Bytes + 2 in decimal; for mode "01", PID
            // 0x0C and 2 returned bytes the command is "010C4". A null Returned_Bytes leaves the
            // last part empty, which gives "010C".
            string commandToSend = string.Format("{0}{1}{2}", current, basePID.PID_Id.ToString("X2"), basePID.Returned_Bytes + 0x2);

            var response = await this.elm327Controller.sendMessageAsync(commandToSend);

            this.lastResponse = commandToSend + System.Environment.NewLine + response;

            try
            {
                // The IsNullOrWhiteSpace test also covers empty strings; a run of three NUL
                // characters is treated as no reply.
                if (string.IsNullOrEmpty(response) || string.IsNullOrWhiteSpace(response) || response.Contains("\0\0\0"))
                {
                    return null;
                }

                if (checkIfError(response))
                {
                    return null;
                }

                if (this.CheckIfNegativeResponse(response))
                {
                    return null;
                }

                var dataArray = ModuleDiagTools.removeEndOfResponseCharsAndParseBytes(response);

                // Removendo o eco
                dataArray = ModuleDiagTools.removeFirstTwoBytes(dataArray);

                // Short replies are padded with zero bytes up to Returned_Bytes, so formulas that
                // index x[1] or x[3] stay in range; longer replies are kept as they are.
                int zerosToCompleteArray = basePID.Returned_Bytes.GetValueOrDefault() - dataArray.Length;

                if (zerosToCompleteArray > 0)
                {
                    Array.Resize(ref dataArray, dataArray.Length + zerosToCompleteArray);
                    for (var i = 0; i < zerosToCompleteArray; i++) { dataArray[dataArray.Length - i - 1] = 0x00; }
                }

                // Keyed by Formula_Id; each entry reads only the bytes it names. Formula 0x05 on
                // 0x1A, 0xF8 gives (256 * 26 + 248) / 4 = 1726, and formula 0x01 on 0x7B gives 123
                // - 40 = 83.
                var interpretationFormulas = new Dictionary<int, Func<byte[], double>>()
                {
                    {0x00, x => x[0]/2.55},
                    {0x01, x => x[0] - 40},
                    {0x02, x => (x[0]/1.28) - 100.00},
                    {0x03, x => x[0] * 3},
                    {0x04, x => x[0]},
                    {0x05, x => ((256.00 * x[0] + x[1])/4.0)},
                    {0x06, x => (x[0])/2.00 - 64.00},
                    {0x07, x => (256.00 * x[0] + x[1])/100.00},
                    {0x08, x => x[0]/200.00},
                    {0x09, x => ((256.00 * (double)x[0]) + x[1])},
                    {0x0A, x => 0.079 * (256.00 * x[0] + x[1])},
                    {0x0B, x => 10.00 * (256.00 * x[0] + x[1])},
                    {0x0C, x => (1.0/32768.00) * (256.00 * x[0] + x[1])},
                    {0x0D, x => (1.0/8192.00) * (256.00 * x[2] + x[3])},
                    {0x0E, x => x[2] + x[3]/256.00 - 128.00},
                    {0x0F, x => ((256.00 * x[0] + x[1])/10.00)-40.00},
                    {0x10, x => ((256.00 * x[0] + x[1])/1000.00) },
                    {0x11, x => (256.00 * x[0] + x[1])/2.55},
                    {0x12, x => (x[3] * 10.00) },
                    {0x13, x => x[0] * 10.00 },
                    {0x14, x => (256.00 * x[0] + x[1])/200.00},
                    {0x15, x => 256.00 * x[0] + x[1] - 32767.00},
                    {0x16, x => x[1]/128.00 - 100 },
                    {0x17, x => (256.00 * x[0] + x[1])/128.00 - 210.00 },
                    {0x18, x => ((256.00 * x[0] + x[1])/20.00) },
                    {0x19, x => x[0] - 125.00 },
                    {0x1A, x => x[1] - 125.00 },
                    {0x1B, x => x[2] - 125.00 },
                    {0x1C, x => x[3] - 125.00 },
                    {0x1D, x => x[4] - 125.00 },
                    {0x1E, x => (double)x[1] },
                    {0x1F, x => (double)x[2] }

                };

                // Keyed by Interpretation_Id with keys 0x00 to 0x0E; any other id throws
                // KeyNotFoundException, which the catch below wraps.
                var interpretationNameFunction = new Dictionary<int, Func<byte[], VariableReading>>()
                {
                    {0x00, x => this.interpretation0(x)},
                    {0x01, this.interpretation1},
                    {0x02, this.interpretation2},
                    {0x03, this.interpretation3},
                    {0x04, this.interpretation4},
                    {0x05, this.interpretation5},
                    {0x06, this.interpretation6},
                    {0x07, this.interpretation7},
                    {0x08, this.interpretation8},
                    {0x09, this.interpretation9},
                    {0x0A, this.interpretation10},
                    {0x0B, this.interpretation11},
                    {0x0C, this.interpretation12},
                    {0x0D, this.interpretation13},
                    {0x0E, this.interpretation14}
                };

                // Interpretation_Id takes priority over Formula_Id; a variable with neither gets a
                // byte dump.
                if (variable.Interpretation_Id != null)
                {
                    if (variable.Variable_Id == 0 || variable.Variable_Id == 40 || variable.Variable_Id == 88 || variable.Variable_Id == 127)
                    {
                        var multiRepeatedResponse = ModuleDiagTools.removeEndOfResponseChars(response);

                        // Several ECUs can each answer a bitmap request on their own line, and
                        // their bitmaps are merged into one.
                        if (multiRepeatedResponse.Contains('\n'))
                        {
                            // Each line break gets a space in front, so the bytes on either side
                            // stay apart once the per-line "mode PID" prefix is removed.
                            if (!multiRepeatedResponse.Contains(" \r\n"))
                            {
                                multiRepeatedResponse = multiRepeatedResponse.Replace("\r\n", " \r\n");
                            }
                            // "^.. .." removes the first line's echo and PID, and "\r\n.. .. "
                            // removes them from every later line; "41 00 BE 1F A8 13 \r\n41 00 98
                            // 18 80 11" leaves eight data bytes.
                            var multiRepeatedResponseDataArray = ModuleDiagTools.parseBytesFromString(System.Text.RegularExpressions.Regex.Replace(multiRepeatedResponse, "^.. ..|\r\n.. .. ", "").Trim());

                            if (multiRepeatedResponseDataArray.Length % 4 != 0)
                            {
                                return null; // A resposta multi-linha contem informação truncada. O algoritmo espera que cada linha tenha quatro bytes de resposta.
                            }

                            //Agora combinamos as linhas retornadas
                            byte[] tmpArray = new byte[4];

                            // Bitwise OR gives the union of support across ECUs: in the example,
                            // BE|98 = BE, 1F|18 = 1F, A8|80 = A8 and 13|11 = 13.
                            for (var i = 0; i < multiRepeatedResponseDataArray.Length / 4; i++)
                            {
                                tmpArray[0] |= multiRepeatedResponseDataArray[i * 4 + 0];
                                tmpArray[1] |= multiRepeatedResponseDataArray[i * 4 + 1];
                                tmpArray[2] |= multiRepeatedResponseDataArray[i * 4 + 2];
                                tmpArray[3] |= multiRepeatedResponseDataArray[i * 4 + 3];
                            }
                            dataArray = tmpArray;
                        }
                    }
                    return interpretationNameFunction[variable.Interpretation_Id.Value](dataArray);
                }
                else if (variable.Formula_Id != null)
                {
                    double? value = null;
                    value = interpretationFormulas[variable.Formula_Id.Value](dataArray);
                    return value != null ? new VariableReading() { value = value.Value, isPlottable = true } : null;
                }
                else
                {
                    // Bytes are joined in decimal, so 0x12, 0xAB gives "18-171".
                    return new VariableReading() { stringDump = string.Join("-", dataArray), isPlottable = false };
                }

            }
            catch (Exception ex)
            {
                // Every failure inside the decode, including bad indexes and missing table keys,
                // comes back as InvalidOperationException carrying the raw reply and the command
                // text.
                throw new InvalidOperationException("There was a problem handling the response: |" + response + "| given for the command |" + commandToSend + "|", ex);
            }
        }

        /// <summary>
        /// A 7F prefix marks an OBD negative response; replies shorter than two characters are also
        /// counted as negative.
        /// </summary>
        public bool CheckIfNegativeResponse(string response)
        {
            if (response.Length < 2)
                return true;
            if (response.Substring(0, 2) == "7F")
                return true;

            return false;
        }


        /// <summary>
        /// Expands a four-byte support bitmap into PID numbers from startPID upward. SAE J1979 maps
        /// the most significant bit of the first byte to startPID, while BitArray numbers bits from
        /// the least significant bit of each byte, so each byte's bits are read from 7 down to 0.
        /// </summary>
        private VariableReading interpretation0(byte[] byteArray, int startPID = 1)
        {
            // Four data bytes give 32 bits, so PIDs startPID to startPID + 31 are listed; in the
            // default range 0xBE in the first byte marks PIDs 1 and 3 as supported and 2 as not.
            BitArray bitArray = new BitArray(byteArray);
            var availablePIDsDict = new Dictionary<int, bool>();
            var strResult = string.Empty;

            var i = 0;
            foreach (bool tmp in bitArray)
            {
                var currentPID = startPID + i;
                var supported = bitArray[(i / 8) * 8 + 7 - i % 8];
                availablePIDsDict.Add(currentPID, supported);
                strResult += string.Format("{0}: {1}\r\n", currentPID, supported);
                i++;
            }

            return new VariableReading() { stringDump = strResult, returnedDict = availablePIDsDict, isPlottable = false };
        }

        /// <summary>
        /// Reads a four-byte monitor-status reply: BitArray index 7 is the top bit of byte A (the
        /// MIL), and the DTC count comes from a slice starting at bit 0 of byte A.
        /// </summary>
        private VariableReading interpretation1(byte[] byteArray)
        {
            BitArray bitArray = new BitArray(byteArray);
            var strResult = string.Empty;

            strResult += "MIL: " + (bitArray[7] ? "ON" : "OFF");

            var DTC = ModuleDiagTools.convertBitArrayToByte(bitArray.CopySlice(0, 7));

            strResult += string.Format("\r\nDTCs: {0}", DTC);

            var testList = new List<string>();

            // testList index n holds bit n % 8 of byte n / 8, so indexes 16 to 23 come from byte C
            // (test available) and 24 to 31 from byte D (test incomplete).
            for (var i = 0; i < bitArray.Length; i++)
            {
                testList.Add(bitArray[i] ? "Sim" : "Nao");
            }

            // Bit 3 of byte B (index 11) picks the spark-ignition monitor layout when clear and
            // the compression-ignition layout when set.
            if (!bitArray[11])
            {
                strResult += "\r\nMotor a combustao";
                strResult += "\r\n";
                strResult += "\r\nTeste\tTeste Disponivel\tTesteIncompleto";
                strResult += "\r\nSistema EGR\t" + testList[23] + "\t" + testList[31];
                strResult += "\r\nAquecedor do Sensor de Oxigenio\t" + testList[22] + "\t" + testList[30];
                strResult += "\r\nSensor de Oxigenio\t" + testList[21] + "\t" + testList[29];
                strResult += "\r\nArrefecimento A/C\t" + testList[20] + "\t" + testList[28];
                strResult += "\r\nSistem de Ar Secundario\t" + testList[19] + "\t" + testList[27];
                strResult += "\r\nSistema Evaporativo\t" + testList[18] + "\t" + testList[26];
                strResult += "\r\nCatalisador Aquecido\t" + testList[17] + "\t" + testList[25];
                strResult += "\r\nCatalisador\t" + testList[16] + "\t" + testList[24];

            }
            else
            {
                strResult += "\r\nMotor Diesel";
                strResult += "\r\n";
                strResult += "\r\nTeste\tTeste Disponivel\tTesteIncompleto";
                strResult += "\r\nSistema EGR ou VVT\t" + testList[23] + "\t" + testList[31];
                strResult += "\r\nFiltr do Sistema de Monitoramento de Particulado (PM)\t" + testList[22] + "\t" + testList[30];
                strResult += "\r\nSensor de gases de escape\t" + testList[21] + "\t" + testList[29];
                strResult += "\r\nPressao de Turbo\t" + testList[19] + "\t" + testList[27];
                strResult += "\r\nMonitor de NOx/SCR (catalisador)\t" + testList[17] + "\t" + testList[25];
                strResult += "\r\nCatalisador NMHC\t" + testList[16] + "\t" + testList[24];
            }

            return new VariableReading
            {
                stringDump = strResult,
                isPlottable = false
            };
        }

        private VariableReading interpretation2(byte[] byteArray)
        {
            BitArray bitArray = new BitArray(byteArray);
            var strResult = string.Empty;

            // Only bit 0 of the first byte is tested; every other bit is ignored.
            if (!bitArray[0])
            {
                strResult = "Sem dados congelados";
            }
            else
            {
                strResult = "Dados congelados disponiveis.";
            }

            return new VariableReading
            {
                stringDump = strResult,
                isPlottable = false
            };
        }

        /// <summary>
        /// Each returned byte is reported as one fuel system; a byte is matched only when exactly
        /// one of the listed bits is set, so 0x00 or a mix of bits falls to the default text.
        /// </summary>
        private VariableReading interpretation3(byte[] byteArray)
        {
            var strResult = string.Empty;

            for (var i = 0; i < byteArray.Length; i++)
            {
                strResult += string.Format("Sistema de Combustivel {0}: ", i + 1);

                switch (byteArray[i])
                {
                    case 0x00000001:
                        strResult += "Circuito Aberto, devido a temperatura insuficiente do motor\r\n";
                        break;
                    case 0x00000002:
                        strResult += "Circuito Fechado, usando sensor de oxigenio para determinar mistura ar/combustivel.\r\n";
                        break;
                    case 0x00000004:
                        strResult += "Circuito Aberto, devido a carga do motor ou corte de combustivel devido a desaceleracao\r\n";
                        break;
                    case 0x00000008:
                        strResult += "Circuito Aberto, devido a uma falha no sistema\r\n";
                        break;
                    case 0x00000010:
                        strResult += "Circuito Fechado, usando ao menos um sensor de oxigenio, mas existe uma falha no sistema de captacao\r\n";
                        break;
                    default:
                        strResult += "Sem dados ou invalido.\r\n";
                        break;
                }
            }

            return new VariableReading
            {
                stringDump = strResult,
                isPlottable = false
            };
        }

        private VariableReading interpretation4(byte[] byteArray)
        {
            var strResult = string.Empty;

            // Only the first byte is used, and it must equal one of the single-bit values.
            switch (byteArray[0])
            {
                case 0x00000001:
                    strResult += "Upstream.\r\n";
                    break;
                case 0x00000002:
                    strResult += "Downstream of catalytic converter.\r\n";
                    break;
                case 0x00000004:
                    strResult += "From the outside atmosphere or off.\r\n";
                    break;
                case 0x00000008:
                    strResult += "Pump commanded on for diagnostics.\r\n";
                    break;
                default:
                    strResult += "invalido";
                    break;
            }

            return new VariableReading
            {
                stringDump = strResult,
                isPlottable = false
            };
        }

        private VariableReading interpretation5(byte[] byteArray)
        {
            BitArray bitArray = new BitArray(byteArray);
            var strResult = string.Empty;

            var presentNotPresentList = new List<string>();
            // Bits 0 to 3 of the first byte are sensors 1 to 4 of bank 1, and bits 4 to 7 are
            // sensors 1 to 4 of bank 2.
            for (var i = 0; i < 8; i++)
            {
                presentNotPresentList.Add(bitArray[i] ? "Presente" : "Nao presente");
            }

            var count = 0;
            for (var i = 0; i < 2; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    strResult += string.Format("Banco {0} - Sensor {1} : {2}\r\n", i + 1, j + 1, presentNotPresentList[count]);
                    count++;
                }
            }

            return new VariableReading
            {
                stringDump = strResult,
                isPlottable = false
            };
        }

        private VariableReading interpretation6(byte[] byteArray)
        {
            var strResult = string.Empty;

            double? variableValue = null;

            // Only the second byte is used; for example 0x80 gives 128 / 1.28 - 100 = 0, and 0xFF
            // means the sensor takes no part in the calculation.
            var answerInBytes = byteArray[1];

            if (answerInBytes == 0xFF)
            {
                strResult = "sensor nao utilizado no calculo de ajuste";
                return new VariableReading { isPlottable = false, stringDump = strResult };
            }

            variableValue = (answerInBytes / 1.28) - 100.00;

            return new VariableReading
            {
                value = variableValue,
                isPlottable = true,
            };
        }

        private VariableReading interpretation7(byte[] byteArray)
        {
            var strResult = string.Empty;

            var answerInBytes = byteArray[0];

            var lookupDict = new Dictionary<int, string>()
            {
                {0x01 , "OBD-II as defined by the CARB"},
                {0x02 , "OBD as defined by the EPA"},
                {0x03 , "OBD and OBD-II"},
                {0x04 , "OBD-I"},
                {0x05 , "Not OBD compliant"},
                {0x06 , "EOBD (Europe)"},
                {0x07 , "EOBD and OBD-II"},
                {0x08 , "EOBD and OBD"},
                {0x09 , "EOBD, OBD and OBD II"},
                {0x0A , "JOBD (Japan)"},
                {0x0B , "JOBD and OBD II"},
                {0x0C , "JOBD and EOBD"},
                {0x0D , "JOBD, EOBD, and OBD II"},
                {0x0E , "Reserved"},
                {0x0F , "Reserved"},
                {0x10 , "Reserved"},
                {0x11 , "Engine Manufacturer Diagnostics (EMD)"},
                {0x12 , "Engine Manufacturer Diagnostics Enhanced (EMD+)"},
                {0x13 , "Heavy Duty On-Board Diagnostics (Child/Partial) (HD OBD-C)"},
                {0x14 , "Heavy Duty On-Board Diagnostics (HD OBD)"},
                {0x15 , "World Wide Harmonized OBD (WWH OBD)"},
                {0x16 , "Reserved"},
                {0x17 , "Heavy Duty Euro OBD Stage I without NOx control (HD EOBD-I)"},
                {0x18 , "Heavy Duty Euro OBD Stage I with NOx control (HD EOBD-I N)"},
                {0x19 , "Heavy Duty Euro OBD Stage II without NOx control (HD EOBD-II)"},
                {0x1A , "Heavy Duty Euro OBD Stage II with NOx control (HD EOBD-II N)"},
                {0x1B , "Reserved"},
                {0x1C , "Brazil OBD Phase 1 (OBDBr-1)"},
                {0x1D , "Brazil OBD Phase 2 (OBDBr-2)"},
                {0x1E , "Korean OBD (KOBD)"},
                {0x1F , "India OBD I (IOBD I)"},
                {0x20 , "India OBD II (IOBD II)"},
                {0x21 , "Heavy Duty Euro OBD Stage VI (HD EOBD-IV)"}
            };

            // Byte 0x00, and anything above 0x21, is missing from the table and gives the fallback
            // text.
            if (!lookupDict.ContainsKey(answerInBytes))
            {
                strResult = "invalid or reserved";
            }
            else
            {
                strResult = lookupDict[answerInBytes];
            }

            return new VariableReading { isPlottable = false, stringDump = strResult };
        }

        private VariableReading interpretation8(byte[] byteArray)
        {
            BitArray bitArray = new BitArray(byteArray);
            var strResult = string.Empty;

            var presentNotPresentList = new List<string>();
            for (var i = 0; i < 8; i++)
            {
                presentNotPresentList.Add(bitArray[i] ? "Presente" : "Nao presente");
            }

            var count = 0;

            // Same bits as interpretation5, split into four banks of two sensors: bits 0 and 1 are
            // bank 1, bits 2 and 3 are bank 2, and so on.
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 2; j++)
                {
                    strResult += string.Format("Banco {0} - Sensor {1} : {2}\r\n", i + 1, j + 1, presentNotPresentList[count]);
                    count++;
                }
            }

            return new VariableReading { isPlottable = false, stringDump = strResult };
        }

        private VariableReading interpretation9(byte[] byteArray)
        {
            BitArray bitArray = new BitArray(byteArray);
            var strResult = string.Empty;

            // Only bit 0 of the first byte is tested; the text changes from the heading to the
            // active text when it is set.
            if (!bitArray[0])
            {
                strResult = "Status PTO (Power Take Off)";
            }
            else
            {
                strResult = "Ativo";
            }

            return new VariableReading { isPlottable = false, stringDump = strResult };
        }

        private VariableReading interpretation10(byte[] byteArray)
        {
            // Same bitmap decode, numbered from PID 33, which covers 0x21 to 0x40.
            return this.interpretation0(byteArray, 33);
        }

        private VariableReading interpretation11(byte[] byteArray)
        {
            // Same bitmap decode, numbered from PID 65, which covers 0x41 to 0x60.
            return this.interpretation0(byteArray, 65);
        }

        private VariableReading interpretation12(byte[] byteArray)
        {
            BitArray bitArray = new BitArray(byteArray);
            var strResult = string.Empty;

            var testList = new List<string>();

            for (var i = 0; i < bitArray.Length; i++)
            {
                testList.Add(bitArray[i] ? "Sim" : "Nao");
            }

            strResult += "\r\nTeste\tTeste Disponivel\tTesteIncompleto";
            // Byte B bits 0 to 2 (indexes 8 to 10) say which common tests are available and bits 4
            // to 6 (indexes 12 to 14) say which are incomplete; this needs at least four bytes
            // like interpretation1.
            strResult += "\r\nComponentes\t" + testList[10] + "\t" + testList[14];
            strResult += "\r\nSistema de combustivel\t" + testList[9] + "\t" + testList[13];
            strResult += "\r\nFalha de Ignicao\t" + testList[8] + "\t" + testList[12];
            strResult += "\r\n";

            if (!bitArray[11])
            {
                strResult += "\r\nMotor a combustao";
                strResult += "\r\n";
                strResult += "\r\nTeste\tTeste Disponivel\tTesteIncompleto";
                strResult += "\r\nSistema EGR\t" + testList[23] + "\t" + testList[31];
                strResult += "\r\nAquecedor do Sensor de Oxigenio\t" + testList[22] + "\t" + testList[30];
                strResult += "\r\nSensor de Oxigenio\t" + testList[21] + "\t" + testList[29];
                strResult += "\r\nArrefecimento A/C\t" + testList[20] + "\t" + testList[28];
                strResult += "\r\nSistem de Ar Secundario\t" + testList[19] + "\t" + testList[27];
                strResult += "\r\nSistema Evaporativo\t" + testList[18] + "\t" + testList[26];
                strResult += "\r\nCatalisador Aquecido\t" + testList[17] + "\t" + testList[25];
                strResult += "\r\nCatalisador\t" + testList[16] + "\t" + testList[24];

            }
            else
            {
                strResult += "\r\nMotor Diesel";
                strResult += "\r\n";
                strResult += "\r\nTeste\tTeste Disponivel\tTesteIncompleto";
                strResult += "\r\nSistema EGR ou VVT\t" + testList[23] + "\t" + testList[31];
                strResult += "\r\nFiltr do Sistema de Monitoramento de Particulado (PM)\t" + testList[22] + "\t" + testList[30];
                strResult += "\r\nSensor de gases de escape\t" + testList[21] + "\t" + testList[29];
                strResult += "\r\nPressao de Turbo\t" + testList[19] + "\t" + testList[27];
                strResult += "\r\nMonitor de NOx/SCR (catalisador)\t" + testList[17] + "\t" + testList[25];
                strResult += "\r\nCatalisador NMHC\t" + testList[16] + "\t" + testList[24];
            }

            return new VariableReading { isPlottable = false, stringDump = strResult };
        }

        private VariableReading interpretation13(byte[] byteArray)
        {
            var strResult = string.Empty;

            // Only the first byte is looked up; values above 0x17 give the fallback text.
            var answerInBytes = byteArray[0];

            var lookupDict = new Dictionary<int, string>()
            {
                {0x00 , "Not available"},
                {0x01 , "Gasoline"},
                {0x02 , "Methanol"},
                {0x03 , "Ethanol"},
                {0x04 , "Diesel"},
                {0x05 , "LPG"},
                {0x06 , "CNG"},
                {0x07 , "Propane"},
                {0x08 , "Electric"},
                {0x09 , "Bifuel running Gasoline"},
                {0x0A , "Bifuel running Methanol"},
                {0x0B , "Bifuel running Ethanol"},
                {0x0C , "Bifuel running LPG"},
                {0x0D , "Bifuel running CNG"},
                {0x0E , "Bifuel running Propane"},
                {0x0F , "Bifuel running Electricity"},
                {0x10 , "Bifuel running electric and combustion engine"},
                {0x11 , "Hybrid gasoline"},
                {0x12 , "Hybrid Ethanol"},
                {0x13 , "Hybrid Diesel"},
                {0x14 , "Hybrid Electric"},
                {0x15 , "Hybrid running electric and combustion engine"},
                {0x16 , "Hybrid Regenerative"},
                {0x17 , "Bifuel running diesel"}
            };

            if (!lookupDict.ContainsKey(answerInBytes))
            {
                strResult = "invalido ou reservedo";
            }
            else
            {
                strResult = lookupDict[answerInBytes];
            }

            return new VariableReading { isPlottable = false, stringDump = strResult };
        }

        private VariableReading interpretation14(byte[] byteArray)
        {
            // Same bitmap decode, numbered from PID 97, which covers 0x61 to 0x80.
            return this.interpretation0(byteArray, 97);
        }

        public async Task clearDTC()
        {
            // The adapter is set up only when it is not ready; unlike the other requests, no
            // timing mode is applied before the clear.
            if (!elm327Controller.ready)
            {
                await elm327Controller.setupELM();
            }

            var message = "04";

            // Mode 04 asks the ECU to clear stored codes; the reply is kept in lastResponse and is
            // not checked for errors here.
            this.lastResponse = await elm327Controller.sendMessageAsync(message);
        }

        /// <summary>
        /// Uses a case-sensitive substring match, so any reply containing "?" counts as an error,
        /// and "ERR" also matches longer messages that contain it.
        /// </summary>
        public bool checkIfError(string response)
        {
            var knownErrorMenssages = new List<string>();

            knownErrorMenssages.Add("NO DATA");
            knownErrorMenssages.Add("?");
            knownErrorMenssages.Add("BUFFER FULL");
            knownErrorMenssages.Add("ERR");
            knownErrorMenssages.Add("STOPPED");

            foreach (var error in knownErrorMenssages)
            {
                if (response.Contains(error))
                {
                    return true;
                }
            }

            return false;
        }
    }

}
