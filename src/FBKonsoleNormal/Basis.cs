/*
 * Static helpers for a WPF application: saving and restoring window geometry and other settings
 * under HKEY_CURRENT_USER, building date and time strings, splitting and cleaning paths and
 * filenames, showing message boxes, and checking numbers typed into TextBoxes. The window-position
 * pair is built on ReadRegInt and WriteRegInt, with value names made from the title plus fixed
 * suffixes, so saving and restoring must use the same registry path and title. The registry
 * readers return a default (empty string, 0 or false) when the key or value is missing, and on an
 * exception they report it through ErrorMsg and return that default. The writers return true or
 * false instead. The parse helpers also report through ErrorMsg and move focus back to the
 * offending box. The class keeps no state, so the methods can be called in any order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Globalization;
using Microsoft.Win32;

namespace FBKonsoleNormal
{
    public class Basis
    {
        /// <summary>
        /// Restores a window from four integers saved by writeWindowPosition2Registry. When nothing
        /// has been saved, every read is 0, and the window falls back to position 100/20 and keeps
        /// its own size.
        /// </summary>
        public static void setWindowPositionFromRegistry(Window dialog, string regadr, string title)
        {
            int iTop = ReadRegInt(regadr, title + "_Top1");
            int iLeft = ReadRegInt(regadr, title + "_Left1");
            int iWidth = ReadRegInt(regadr, title + "_Width1");
            int iHeight = ReadRegInt(regadr, title + "_Height1");

            int VirtualScreenLeft = (int)SystemParameters.VirtualScreenLeft;
            int VirtualScreenHeight = (int)SystemParameters.VirtualScreenHeight;

			// The saved values are used only if the top is above 0, the window's vertical midpoint
			// lies within the virtual screen height, the left edge is not left of the virtual
			// screen, and the width is over 50. Example: top 200 and height 600 give 200 - 300 =
			// -100, which passes. A window saved at exactly top 0 fails this test and is moved to
			// the default position.
			if (iTop > 0 && (iTop - (iHeight >> 1)) <= VirtualScreenHeight && iLeft >= VirtualScreenLeft && iWidth > 50)
			{
				dialog.Top = iTop;
				dialog.Left = iLeft;
				dialog.Width = iWidth;
				dialog.Height = iHeight;
			}
			else
			{
				dialog.Top = 100d;
				dialog.Left = 20d;
			}
		}

        /// <summary>
        /// Coordinates are truncated to whole pixels and stored as DWORDs under the same value
        /// names that setWindowPositionFromRegistry reads.
        /// </summary>
        public static void writeWindowPosition2Registry(Window dialog, string regadr, string title)
        {
            WriteRegInt(regadr, title + "_Top1", (int)dialog.Top);
            WriteRegInt(regadr, title + "_Left1", (int)dialog.Left);
            WriteRegInt(regadr, title + "_Width1", (int)dialog.Width);
            WriteRegInt(regadr, title + "_Height1", (int)dialog.Height);
        }

        public static int NowDay()
        {
            return DateTime.Now.Day;
        }

        public static int NowMonth()
        {
            return DateTime.Now.Month;
        }

        public static int NowYear()
        {
            return DateTime.Now.Year;
        }

        /// <summary>
        /// Returns a zero-padded day.month.year string with a four-digit year, e.g. day 5 of month
        /// 3 gives "05.03." followed by the year.
        /// </summary>
        public static String NowDate()
        {
            return DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Year.ToString();
        }
        
        /// <summary>
        /// Year-month-day order with zero padding makes these strings sort in date order when used
        /// in backup names.
        /// </summary>
        public static String getDatumBackup()
        {
            return DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("00") + "-" + DateTime.Now.Day.ToString("00");
        }

        /// <summary>
        /// Gives the hours on the 24-hour clock and the minutes joined by a hyphen. The result
        /// contains none of the characters that CheckFilename rejects.
        /// </summary>
        public static String getTimeBackup()
        {
            return DateTime.Now.Hour.ToString("00") + "-" + DateTime.Now.Minute.ToString("00");
        }

        /// <summary>
        /// Replaces German umlauts, ß and angle brackets with numeric character references, e.g.
        /// "Größe&lt;1" becomes "Gr&amp;#246;&amp;#223;e&amp;#60;1". All other characters, '&amp;'
        /// included, pass through unchanged. A null input gives an empty string.
        /// </summary>
        public static string UML(string input)
        {
            if (input == null)
                return "";
            string text = input;

			text = text.Replace("ä", "&#228;");
			text = text.Replace("Ä", "&#196;");
			text = text.Replace("ö", "&#246;");
			text = text.Replace("Ö", "&#214;");
			text = text.Replace("ü", "&#252;");
			text = text.Replace("Ü", "&#220;");
			text = text.Replace("ß", "&#223;");
			text = text.Replace(">", "&#62;");
			text = text.Replace("<", "&#60;");

			return text;
		}

		/// <summary>
		/// Takes the executable path from the first command-line argument and cuts it after the
		/// last backslash, e.g. "C:\Apps\tool.exe" gives "C:\Apps\". With no backslash, LastSlash
		/// is -1, the substring is empty, and the result is a single backslash.
		/// </summary>
		public static string getProgPath()
        {
            string[] args = Environment.GetCommandLineArgs();
            string sPath = args[0];

            int LastSlash = sPath.LastIndexOf("\\");
            string path = sPath.Substring(0, LastSlash + 1);
            if (!path.EndsWith("\\")) path += "\\";

            return path;
        }
        
        public static MessageBoxResult readYesNoCancel(string message, string title)
        {
            return MessageBox.Show(message, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        public static bool readYesNo(string message, string title)
        {
            return (MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
        }

        public static void Message(string text, string title)
        {
            MessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public static void ErrorMsg(string text, string title)
        {
            MessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        // Create a new path.
        public static bool createPath(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes 17 characters outright rather than replacing them. This is a superset of the
        /// nine that CheckFilename rejects, so the result passes CheckFilename unless it has become
        /// empty.
        /// </summary>
        public static string DeleteBadFilenameChars(string input)
        {
            string s = input.Replace(";", "");
            s = s.Replace(":", "");
            s = s.Replace(",", "");
            s = s.Replace("=", "");
            s = s.Replace("+", "");
            s = s.Replace("<", "");
            s = s.Replace(">", "");
            s = s.Replace("|", "");
            s = s.Replace("\"", "");
            s = s.Replace("/", "");
            s = s.Replace("\\", "");
            s = s.Replace("[", "");
            s = s.Replace("]", "");
            s = s.Replace("{", "");
            s = s.Replace("}", "");
            s = s.Replace("*", "");
            s = s.Replace("?", "");
            return s;
        }

        /// <summary>
        /// Returns false for an empty name or for one that contains any of the nine characters
        /// checked below. The loop does not stop at the first match, but the result is the same.
        /// </summary>
        public static bool CheckFilename(string filename)
        {
            if (filename.Length == 0)
                return false;

            bool ok = true;
            for (int i = 0; i < filename.Length; i++)
            {
                string s = filename.Substring(i, 1);
                switch (s)
                {
                    case @"\":
                        ok = false;
                        break;
                    case @"/":
                        ok = false;
                        break;
                    case @":":
                        ok = false;
                        break;
                    case @"?":
                        ok = false;
                        break;
                    case @"*":
                        ok = false;
                        break;
                    case "\"":
                        ok = false;
                        break;
                    case @"<":
                        ok = false;
                        break;
                    case @">":
                        ok = false;
                        break;
                    case @"|":
                        ok = false;
                        break;
                }
            }
            return ok;
        }

        // Split "C:\Documents\Datenbanken\45.912.CM.BAK" to
        // path     C:\Documents\Datenbanken\
        // short    45.912.CM.BAK
        public static void splitFilename(string pathFilename, out string path, out string filename)
        {
            // Everything up to and including the last backslash is the path. Without a backslash,
            // the whole input is treated as the file name.
            int i = pathFilename.LastIndexOf("\\");
            if (i >= 0)
            {
                path = pathFilename.Substring(0, i + 1);
                filename = pathFilename.Substring(i + 1);
            }
            else
            {
                filename = pathFilename;
                path = "";
            }
        }

        /// <summary>
        /// Same split as the two-output overload, but it also separates the extension. For the
        /// example above it gives name "45.912.CM" and ext ".BAK".
        /// </summary>
        public static void splitFilename(string sPathFilename, out string path, out string name, out string ext)
        {
            #region variables
            string s = sPathFilename;
            int index = s.LastIndexOf('\\');
            #endregion
            #region Pfad abtrennen
            if (index >= 0)
            {
                path = s.Substring(0, index + 1);
                s = s.Substring(index + 1);
            }
            else
            {
                path = "";
            }
            #endregion
            #region Erweiterung (Extension) abtrennen
            // The dot is searched only after the path has been removed, so dots in folder names
            // are ignored. The extension keeps its leading dot, and a name like ".bak" gives an
            // empty name.
            index = s.LastIndexOf('.');
            if (index >= 0)
            {
                name = s.Substring(0, index);
                ext = s.Substring(index);
            }
            else
            {
                name = s;
                ext = "";
            }
            #endregion
        }

        /// <summary>
        /// Shortens a folder path for display to the drive part, "..." and the last folder.
        /// Example: "C:\Documents\Datenbanken\Backup\" is trimmed to "...\Backup" and splits into 4
        /// parts, giving "C:\...Backup".
        /// </summary>
        public static string HeaderFolder(string path)
        {
            // Inputs of up to three characters, such as "C:\", are returned unchanged, trailing
            // backslash included.
            if (path.Length <= 3)
            {
                return path;
            }
            if (path.EndsWith("\\"))
            {
                path = path.Substring(0, path.Length - 1);
            }
            int LastSlash = path.LastIndexOf("\\");
            if (LastSlash >= 0)
            {
                string[] dirs = path.Split(new string[] { "\\" }, StringSplitOptions.None);
                // With only two parts, as in "C:\Documents", there is nothing to elide, so the
                // trimmed path is returned without its trailing backslash.
                if (dirs.Length <= 2) return path;
                return path.Substring(0, 3) + "..." + path.Substring(LastSlash + 1);
            }
            return path;
        }
        
        /// <summary>
        /// Returns the last folder name, e.g. "C:\Documents\Datenbanken\" gives "Datenbanken".
        /// Roots of up to three characters come back unchanged.
        /// </summary>
        public static string getLastFolder(string path)
        {
            if (path.Length <= 3)
            {
                return path;
            }
            if (path.EndsWith("\\"))
            {
                path = path.Substring(0, path.Length - 1);
            }
            int LastSlash = path.LastIndexOf("\\");
            if (LastSlash >= 0)
            { 
                return path.Substring(LastSlash + 1);
            }
            return path;
        }
       
        /// <summary>
        /// Gives the same result as the path output of splitFilename: the text up to and including
        /// the last backslash, or "" when there is none.
        /// </summary>
        public static string getPath(string filename)
        {
            int i = filename.LastIndexOf("\\");
            if (i >= 0)
            {
                return filename.Substring(0, i + 1);
            }
            else
            {
                return "";
            }
        }

        public static string getFilename(string sPathFilename)
        {
            int index = sPathFilename.LastIndexOf('\\');
            if (index >= 0)
            {
                return sPathFilename.Substring(index + 1);
            }
            else
            {
                return sPathFilename;
            }
        }
        /// <summary>
        /// Reads a value under HKEY_CURRENT_USER. OpenSubKey gives null for a missing key, and
        /// GetValue gives null for a missing value; both yield "". Non-string values such as DWORDs
        /// come back as their ToString text.
        /// </summary>
        public static string ReadRegString(string root, string KeyName)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                if (rk == null)
                {
                    return "";
                }
                string valueReturn;
                if (rk.GetValue(KeyName) == null) valueReturn = "";
                else
                {
                    valueReturn = rk.GetValue(KeyName).ToString();
                }
                return valueReturn;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Writing registry " + KeyName.ToUpper());
                return "";
            }
        }

        /// <summary>
        /// The text is parsed as an unsigned 64-bit number and then cast to long. A stored negative
        /// number makes Convert.ToUInt64 throw an overflow exception, which is reported and gives
        /// 0.
        /// </summary>
        public static long ReadRegLong(string root, string KeyName)
        {
            long valueReturn = 0;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                if (rk == null)
                {
                    return 0;
                }
                if (rk.GetValue(KeyName) == null) valueReturn = 0;
                else
                {
                    string sValue = rk.GetValue(KeyName).ToString();
                    valueReturn = (long)Convert.ToUInt64(sValue);
                }
                return valueReturn;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Reading registry long" + KeyName.ToUpper());
                return 0;
            }
        }

        /// <summary>
        /// Reads back DWORDs written by WriteRegInt through their text form. A missing value gives
        /// 0, which setWindowPositionFromRegistry treats as "nothing saved".
        /// </summary>
        public static int ReadRegInt(string root, string KeyName)
        {
            int valueReturn;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                if (rk == null)
                {
                    return 0;
                }
                if (rk.GetValue(KeyName) == null) valueReturn = 0;
                else
                {
                    string sValue = rk.GetValue(KeyName).ToString();
                    valueReturn = Convert.ToInt32(sValue);
                }
                return valueReturn;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Reading registry int" + KeyName.ToUpper());
                return 0;
            }
        }

        public static ulong ReadRegULong(string root, string KeyName)
        {
            string sValue;
            ulong valueReturn = 0;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                if (rk == null)
                {
                    return 0;
                }
                if (rk.GetValue(KeyName) == null) valueReturn = 0;
                else
                {
                    sValue = rk.GetValue(KeyName).ToString();
                    valueReturn = Convert.ToUInt64(sValue);
                }
                return valueReturn;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Reading registry double" + KeyName.ToUpper());
                return 0;
            }
        }

        public static double ReadRegDouble(string root, string KeyName)
        {
            string sValue;
            double valueReturn = 0;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                if (rk == null)
                {
                    return 0;
                }
                if (rk.GetValue(KeyName) == null) valueReturn = 0;
                else
                {
                    sValue = rk.GetValue(KeyName).ToString();
                    valueReturn = Convert.ToDouble(sValue);
                }
                return valueReturn;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Reading registry double" + KeyName.ToUpper());
                return 0;
            }
        }

        public static bool ReadRegBool(string root, string KeyName)
        {
            try
            {
                bool valueReturn;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                if (rk == null)
                {
                    return false;
                }
                if (rk.GetValue(KeyName) == null) valueReturn = false;
                else
                {

                    // Expects a DWORD, which GetValue returns as a boxed int. Any stored value
                    // other than 1 counts as false. A value stored as a string fails the cast and
                    // is reported through the catch block.
                    int sValue = (int)rk.GetValue(KeyName);
                    valueReturn = (sValue == 1);
                }
                return valueReturn;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Reading registry bool" + KeyName.ToUpper());
                return false;
            }
        }
        public static bool WriteRegString(string root, string KeyName, string Value)
        {
            try
            {
                // CreateSubKey opens the key or creates it if it is missing. Like every writer
                // below, this method reports an exception in a message box and then returns false.
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                if (rk == null)
                {
                    return false;
                }
                rk.SetValue(KeyName, Value, RegistryValueKind.String);
                return true;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Writing registry string" + KeyName.ToUpper());
                return false;
            }
        }

        public static bool WriteRegULong(string root, string KeyName, ulong Value)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                if (rk == null)
                {
                    return false;
                }
                rk.SetValue(KeyName, Value, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Writing registry long" + KeyName.ToUpper());
                return false;
            }
        }

        public static bool WriteRegInt(string root, string KeyName, int Value)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                if (rk == null)
                {
                    return false;
                }
                rk.SetValue(KeyName, Value, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Writing registry int" + KeyName.ToUpper());
                return false;
            }
        }

        public static bool WriteRegDouble(string root, string KeyName, double Value)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                if (rk == null)
                {
                    return false;
                }
                // The double is stored as text in the current culture's format, so the decimal
                // separator depends on the user's settings when it is written.
                rk.SetValue(KeyName, Value.ToString(), RegistryValueKind.String);
                return true;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Writing registry double" + KeyName.ToUpper());
                return false;
            }
        }

        public static bool WriteRegBool(string root, string KeyName, bool Value)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                if (rk == null)
                {
                    return false;
                }
                // Stored as DWORD 1 or 0 so that ReadRegBool, which treats only 1 as true, reads
                // it back correctly.
                if (Value) rk.SetValue(KeyName, 1, RegistryValueKind.DWord);
                else rk.SetValue(KeyName, 0, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg(ex.ToString(), "Writing registry bool" + KeyName.ToUpper());
                return false;
            }
        }

        /// <summary>
        /// Commas are turned into dots and the text is parsed with the invariant culture, so both
        /// "1,5" and "1.5" give 1.5. Thousands separators are not allowed: "1.234,5" becomes
        /// "1.234.5" and fails. Zero is accepted. On failure the error is shown and focus returns
        /// to the box.
        /// </summary>
        public static bool tryDecimal(string error, TextBox tItem, out decimal deci)
        {
            if (!decimal.TryParse(tItem.Text.Trim().Replace(',', '.'), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out deci))
            {
                Basis.ErrorMsg(error, "Hinweis");
                tItem.Focus();
                return false;
            }
            else if (deci < 0.0m)
            {
                Basis.ErrorMsg("Bitte geben Sie einen positiven Wert ein", "Hinweis");
                tItem.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same parsing as tryDecimal, but negative values are accepted.
        /// </summary>
        public static bool tryDecimalPosNeg(string error, TextBox tItem, out decimal deci)
        {
            if (!decimal.TryParse(tItem.Text.Trim().Replace(',', '.'), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out deci))
            {
                Basis.ErrorMsg(error, "Hinweis");
                tItem.Focus();
                return false;
            }
            return true;
        }

        public static bool tryDouble(string error, TextBox tItem, out double dValue)
        {
            // Exponent notation such as "1e3" is not in the allowed number styles, so it fails
            // just like non-numeric text.
            if (!double.TryParse(tItem.Text.Trim().Replace(',', '.'), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out dValue))
            {
                Basis.ErrorMsg(error, "Hinweis");
                tItem.Focus();
                return false;
            }
            else if (dValue < 0)
            {
                Basis.ErrorMsg("Bitte geben Sie einen positiven Wert ein", "Hinweis");
                tItem.Focus();
                return false;
            }
            return true;
        }

        public static bool tryInt(string error, TextBox tItem, out int iValue)
        {
            // Uses int.TryParse with the current culture and no comma replacement, so "1,5" or
            // "1.5" is rejected. Surrounding whitespace was already removed by Trim.
            if (!int.TryParse(tItem.Text.Trim(), out iValue))
            {
                Basis.ErrorMsg(error, "Hinweis");
                tItem.Focus();
                return false;
            }
            else if (iValue < 0)
            {
                Basis.ErrorMsg("Bitte geben Sie einen positiven Wert ein", "Hinweis");
                tItem.Focus();
                return false;
            }
            return true;
        }

    }
}
