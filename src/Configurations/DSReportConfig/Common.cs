/*
 * Holds shared helpers: a fixed separator string, the folder of the entry assembly, and a pair of
 * reversible string transforms. EncryptString XORs each character with 9000, writes the result in
 * hex, then reverses the text; DecryptString reverses it back and decodes two hex digits per
 * character.
 */
namespace DSReportConfig
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Reflection;
	using System.Resources;
	using Microsoft.Win32;
	using System.IO;

	public class Common
    {

        public static string Separator
        {
            get { return "<<!LEPSEP!>>"; }
        }


        /// <summary>
        /// To get current execution path.
        /// </summary>
        public static string ExecutionPath
        {
            get
            {
                string _executionPath = Assembly.GetEntryAssembly().Location.TrimEnd('\\');
                // The path is trimmed and then given one trailing backslash, so GetParent returns
                // the assembly path itself and .Parent steps up to the folder that contains it.
                return Directory.GetParent(_executionPath.EndsWith("\\") ? _executionPath : _executionPath + "\\").Parent.FullName;
            }
        }

        /// <summary>
        /// To Decrypt an input string.
        /// </summary>
        /// <param name="inputString">String to be decrypted</param>
        /// <returns>Decrypted string</returns>
        internal static string DecryptString(string inputString)
        {
            StringBuilder _outString = new StringBuilder();

            try
            {
                string _strReverse = "";

                foreach (char _char in inputString.Reverse())
                {
                    _strReverse += _char;

                }
                while (_strReverse.Length != 0)
                {
                    // Each character is read as exactly two hex digits; an odd leftover digit
                    // makes Substring throw, and the empty catch then returns the characters
                    // decoded so far.
                    string _hexval = _strReverse.Substring(0, 2);
                    _strReverse = _strReverse.Substring(2);
                    int y = System.Convert.ToInt32(System.Convert.ToInt64(_hexval, 16));
                    y = y ^ System.Convert.ToInt32("9000");
                    byte[] b = { (byte)y };
                    // Only the low byte of the XOR result survives; it is converted from the
                    // default code page to UTF-16, and the first byte is used as the character.
                    var aord = System.Text.Encoding.Convert(Encoding.Default, Encoding.Unicode, b);
                    _outString.Append(System.Convert.ToChar(aord[0]));
                }

            }
            catch
            {

            }

            // Exceptions, including the one raised for null input, are swallowed, so the result
            // may be empty or partial.
            return _outString.ToString();
        }

        /// <summary>
        /// To encrypt an input string.
        /// </summary>
        /// <param name="plainString">String to be encrypted</param>
        /// <returns>Encrypted string</returns>
        internal static string EncryptString(string plainString)
        {
            StringBuilder _outputString = new StringBuilder();
            StringBuilder _tempString = new StringBuilder();

            for (int i = 0; i < plainString.Length; i++)
            {
                int t = System.Convert.ToInt32(System.Convert.ToInt64(plainString[i]) ^ System.Convert.ToInt64("9000"));

                string x = t.ToString("X").TrimStart("23".ToCharArray());

                _tempString.Append(x);
            }
            foreach (char _char in _tempString.ToString().Reverse())
            {
                _outputString.Append(_char);
            }

            return _outputString.ToString();

        }
    }
}
