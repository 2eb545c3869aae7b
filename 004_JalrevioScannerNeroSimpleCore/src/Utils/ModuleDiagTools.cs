/*
 * Turns raw adapter reply text into bytes. removeEndOfResponseChars cuts the reply at its trailing
 * blank line or prompt, parseBytesFromString reads the space-separated hex pairs, and
 * removeFirstNBytes drops leading bytes ahead of the data. checkIfError screens reply text for
 * error words. The remaining helpers pack bits into one byte or keep the tail of a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Jalrevio.Scanner.NeroSimple.Core.Utils
{
    public static class ModuleDiagTools
    {
        public static string removeEndOfResponseChars(string response)
        {
            try
            {
                // The four endings are tried in this order, and the first match wins. For example,
                // "41 0C 1A F8\r\n\r\n>" becomes "41 0C 1A F8". A null reply throws inside the try
                // and yields "".
                var index = response.IndexOf("\r\n\r\n");
                if (index == -1)
                    index = response.IndexOf("\r\n>");
                if (index == -1)
                    index = response.IndexOf("\n\n>");
                if (index == -1)
                    index = response.IndexOf("\n>");
                if (index != -1)
                    return response.Substring(0, index).Trim();
                else
                    return response;
            }
            catch (Exception)
            {
                return "";
            }

        }

        public static byte[] removeEndOfResponseCharsAndParseBytes(string response, int bytesToParse = -1)
        {
            return parseBytesFromString(removeEndOfResponseChars(response), -1);
        }

        /// <summary>
        /// Splits on single spaces, and every piece must be a hex byte. "41 0C 1A F8" gives 0x41,
        /// 0x0C, 0x1A, 0xF8, and with bytesToParse = 2 only 0x41, 0x0C. An empty piece from two
        /// adjacent spaces ends in the wrapped exception.
        /// </summary>
        public static byte[] parseBytesFromString(string response, int bytesToParse = -1)
        {
            try
            {
                string[] respInBytesPlainStr;

                // bytesToParse == -1 means parse all response bytes
                if (bytesToParse != -1)
                    respInBytesPlainStr = response.Split(new char[] { ' ' }).Take(bytesToParse).ToArray();
                else
                    respInBytesPlainStr = response.Split(new char[] { ' ' });

                // parse bytes in string array into byte array
                var respInBytes = respInBytesPlainStr.Select(value => byte.Parse(value, NumberStyles.HexNumber)).ToArray();

                return respInBytes;
            }
            catch (Exception e)
            {
                throw new Exception("error parsing response: |" + response + "|" + Environment.NewLine + e.ToString());
            }
        }

        public static byte[] removeFirstTwoBytes(byte[] bytesSrc)
        {
            return removeFirstNBytes(bytesSrc, 2);
        }

        /// <summary>
        /// For example, {0x41, 0x0C, 0x1A, 0xF8} with N = 2 gives {0x1A, 0xF8}. An N larger than
        /// the array length makes the size negative and throws.
        /// </summary>
        public static byte[] removeFirstNBytes(byte[] bytesSrc, int numberOfBytesToRemove)
        {
            var dataBytesOnly = new byte[bytesSrc.Length - numberOfBytesToRemove];
            Array.Copy(bytesSrc, numberOfBytesToRemove, dataBytesOnly, 0, bytesSrc.Length - numberOfBytesToRemove);

            return dataBytesOnly;
        }

        /// <summary>
        /// Bit index 0 becomes the least significant bit, so bits true, false, true give 5.
        /// </summary>
        public static byte convertBitArrayToByte(BitArray bitArray)
        {
            if (bitArray.Length > 8)
                throw new Exception("BitArray object is too long. it cannot fit into one byte. Length: " + bitArray.Length);

            var bytes = new byte[1];
            bitArray.CopyTo(bytes, 0);

            return bytes[0];
        }

        /// <summary>
        /// Matching is by substring, so a "?" or "ERR" anywhere in the reply counts as an error.
        /// </summary>
        public static bool checkIfError(string response)
        {
            List<string> errorList = new List<string>();
            errorList.Add("NO DATA");
            errorList.Add("?");
            errorList.Add("BUFFER FULL");
            errorList.Add("ERR");
            errorList.Add("STOPPED");

            foreach (string error in errorList)
            {
                if (response.Contains(error))
                {
                    return true;
                }
            }

            return false;   // no errors found
        }
    }

    public static class StringExtension
    {
        /// <summary>
        /// Keeps the last characters rather than the first: "ABCDEFG" limited to 3 gives "EFG".
        /// </summary>
        public static string LimitLenghtAt(this string s, int maxDesiredLength)
        {
            if (s.Length > maxDesiredLength)
            {
                s = s.Substring(s.Length - maxDesiredLength);
            }
            return s;
        }
    }
}
