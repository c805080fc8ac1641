/*
 * Converts between FFL license type codes, enum values, descriptive names and keyboard shortcuts.
 * Parse accepts a one- or two-digit code, a code prefixed with "FFL", or a full long name, and
 * falls back to FFL00 for anything it does not recognise. ToLongName supplies the names that both
 * ToFormalName and the long-name search inside Parse depend on.
 */
using System;
using System.Windows.Forms;

namespace FIRE
{
    public class FFLType
    {
        public static FFLTypes Parse(string type)
        {
            string work = type.Trim();
            int position = 0;
            FFLTypes result;
            string compare_to;
            // A single character is padded to two, so "3" becomes "03"; an empty or blank input
            // becomes "0", which no case matches, so it yields FFL00.
            if (work.Length < 2)
                work = "0" + work;
            else if (work.Length > 2)
            {
                // "FFL" alone or with one digit is padded as above, so "FFL3" becomes "03".
                if (work.Substring(0, 3) == "FFL")
                    work = work.Substring(3, Math.Min(2, work.Length - 3)).PadLeft(2, '0');
                else
                {
                    // Long-name search: each position from 0 to 11 is turned into a one- or
                    // two-digit code and parsed, which never re-enters this branch, and its long
                    // name is compared exactly with the input. Codes without a case, such as "04",
                    // parse to FFL00, so "Not Applicable" is compared again there. "Curio & Relic
                    // (C&R) Collector" matches at position 3 and returns FFL03; an unmatched name
                    // drops to the switch below and ends as FFL00.
                    position = 0;
                    result = FFLType.Parse(position.ToString());
                    compare_to = FFLType.ToLongName(result);
                    while (!string.IsNullOrEmpty(compare_to) && position < 12)
                    {
                        if (compare_to == work)
                            return result;
                        position++;
                        result = FFLType.Parse(position.ToString());
                        compare_to = FFLType.ToLongName(result);
                    }
                }
            }

            // Codes 04 and 05 and any other unlisted text fall to the default and yield FFL00.
            switch (work)
            {
                case "00":
                    return FFLTypes.FFL00;
                case "01":
                    return FFLTypes.FFL01;
                case "02":
                    return FFLTypes.FFL02;
                case "03":
                    return FFLTypes.FFL03;
                case "06":
                    return FFLTypes.FFL06;
                case "07":
                    return FFLTypes.FFL07;
                case "08":
                    return FFLTypes.FFL08;
                case "09":
                    return FFLTypes.FFL09;
                case "10":
                    return FFLTypes.FFL10;
                case "11":
                    return FFLTypes.FFL11;
                default:
                    return FFLTypes.FFL00;
            }
        }

        /// <summary>
        /// An enum gives its name and long name, as in "FFL03: Curio &amp; Relic (C&amp;R)
        /// Collector"; a string is parsed first; any other object gives "unknown" followed by its
        /// type name.
        /// </summary>
        public static string ToFormalName(object Type)
        {
            if (Type is FFLTypes)
            {
                return (Type.ToString() + ": " + FFLType.ToLongName((FFLTypes)Type));
            }
            else if (Type is string)
                return ToFormalName(Parse((string)Type));
            else
                return string.Format("unknown {0}", Type.GetType());
        }

        /// <summary>
        /// Looks the license record up in the current storage by row id and converts its stored
        /// type.
        /// </summary>
        public static string ToCode(FIRETypes.RowID Id)
        {
            return ToCode(Global.g_CurrentBase.CurrentDataStorage.fflGetById(Id).Type);
        }

        public static string ToCode(string Type)
        {
            return ToCode(Parse(Type));
        }

        public static string ToCode(FFLTypes Type)
        {
            // Drops the three-character "FFL" prefix of the enum name, so FFL09 becomes "09".
            return Type.ToString().Substring(3);
        }

        public static string ToLongName(FFLTypes Type)
        {
            switch (Type)
            {
                case FFLTypes.FFL00:
                    return "Not Applicable";
                case FFLTypes.FFL01:
                    return "Title 1 Non-Destructive Dealer or Gunsmith";
                case FFLTypes.FFL02:
                    return "Title 1 Non-Destructive Pawnbroker";
                case FFLTypes.FFL03:
                    return "Curio & Relic (C&R) Collector";
                case FFLTypes.FFL06:
                    return "Manufacturer of Ammunition/Reloading";
                case FFLTypes.FFL07:
                    return "Title 1 Manufacturer (Non-Desctructive)";
                case FFLTypes.FFL08:
                    return "Iimporter of Title 1 and Ammunition";
                case FFLTypes.FFL09:
                    return "Title 1/NFA Dealer (Desctructive)";
                case FFLTypes.FFL10:
                    return "Manufacturer of Title 1/NFA (Destructive)";
                case FFLTypes.FFL11:
                    return "Importer of Title 1/NFA and Ammunition (Destructive)";
                default:
                    return string.Empty;
            }
        }

        public static Keys Shortcut(FFLTypes Type)
        {
            // Each listed type combines Alt with a key: D0 for FFL00, and the function key of the
            // same number for the others. Any other value returns Attn alone, without Alt.
            Keys result = Keys.Alt;

            switch (Type)
            {
                case FFLTypes.FFL00:
                    result |= Keys.D0;
                    break;
                case FFLTypes.FFL01:
                    result |= Keys.F1;
                    break;
                case FFLTypes.FFL02:
                    result |= Keys.F2;
                    break;
                case FFLTypes.FFL03:
                    result |= Keys.F3;
                    break;
                case FFLTypes.FFL06:
                    result |= Keys.F6;
                    break;
                case FFLTypes.FFL07:
                    result |= Keys.F7;
                    break;
                case FFLTypes.FFL08:
                    result |= Keys.F8;
                    break;
                case FFLTypes.FFL09:
                    result |= Keys.F9;
                    break;
                case FFLTypes.FFL10:
                    result |= Keys.F10;
                    break;
                case FFLTypes.FFL11:
                    result |= Keys.F11;
                    break;
                default:
                    return Keys.Attn;
            }

            return result;
        }
    }
}
