/*
 * Decodes a four-byte sensor frame into a sensor key and a decimal value. The sensor reader treats
 * an empty key as a misaligned frame and resyncs.
 */
using System;
using System.Threading;

namespace Jalrevio.Scanner.NeroSimple.Core.Devices
{
    internal static class JalrevioSensorParser
    {
        /// <summary>
        /// Joins the two bytes with the current culture's decimal separator and parses the text in
        /// that culture. For example, 12 and 5 give 12.5, and a failed parse leaves 0.
        /// </summary>
        private static readonly Func<byte, byte, decimal> GetValuesFromBytes = (byte bt1, byte bt2) =>
        {
            decimal valueFromStr = default;

            string currentCulture = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            decimal.TryParse($"{bt1}{currentCulture}{bt2}", out valueFromStr);
            return valueFromStr;
        };

        /// <summary>
        /// Reads the bytes as a big-endian 16-bit integer: 1 and 44 give (1 &lt;&lt; 8) | 44 = 300.
        /// </summary>
        private static readonly Func<byte, byte, decimal> ConvertToDecimal = (byte bt1, byte bt2) => (decimal)((bt1 << 8) | bt2);

        public static (string sensorType, decimal value) Parse(byte[] payload)
        {
            //if the message is corrupted the key will be datatype's default which is an empty string (which indicates the byte window wasn't meant to be)
            string key = string.Empty;
            decimal valueFromBytes = (decimal)-10;

            // Any payload that is not exactly four bytes long, or does not start with 3, returns
            // the empty key and -10.
            if (payload.Length == 4 && payload[0] == 3)
            {
                try
                {
                    switch (payload[1])
                    {
                        case 65: //hi pressure
                            key = PSRConstants.highPressure;
                            valueFromBytes = ConvertToDecimal(payload[2], payload[3]);
                            break;
                        case 70://alcohol
                            key = PSRConstants.alcohol;
                            valueFromBytes = GetValuesFromBytes(payload[2], payload[3]);
                            break;
                        case 80://pressure
                            key = PSRConstants.pressure;
                            valueFromBytes = GetValuesFromBytes(payload[2], payload[3]);
                            break;
                        case 86://flow
                            key = PSRConstants.flow;
                            valueFromBytes = GetValuesFromBytes(payload[2], payload[3]);
                            break;
                        // An unrecognised type byte still gets a value but keeps the empty key, so
                        // the reader treats it like a corrupt frame.
                        default:
                            valueFromBytes = GetValuesFromBytes(payload[2], payload[3]);
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }

            return (key, valueFromBytes);
        }
    }
}
