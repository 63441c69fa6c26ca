/*
 * Keeps the program's settings under a per-user registry key; currently only the font size, read
 * and written through Basis on every access.
 */
namespace FBKonsoleNormal
{
    /// <summary>
    /// Einstellungen des Programms in der Registry (HKEY_CURRENT_USER)
    /// </summary>
    public class MyRegistry
    {
        public const string C_REG_ADR = "Software\\FBKonsoleNormal";

        public static int Fontsize
        {
            get
            {
                int fontsize = Basis.ReadRegInt(C_REG_ADR, "Fontsize");
                // Any stored value of zero or less falls back to 12.
                return fontsize > 0 ? fontsize : 12;
            }
            set
            {
                Basis.WriteRegInt(C_REG_ADR, "Fontsize", value);
            }
        }
    }
}
