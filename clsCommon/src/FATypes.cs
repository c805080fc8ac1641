/*
 * Converts category names to the Types enum and maps each category to a federal age requirement.
 */
using System;

namespace FIRE
{
    public sealed class FATypes
    {
        public enum Types
        {
            unset = 0,
            Type1 = 1,
            Type2 = 2,
        }

        public static Types Parse(string Type)
        {
            // Matching is exact and case-sensitive, so "type1" or an unknown name gives unset.
            switch (Type)
            {
                case "Type1":
                    return Types.Type1;
                case "Type2":
                    return Types.Type2;
                default:
                    return Types.unset;
            }
        }

        public Int16 FederalAgeRequirements(Types type)
        {
            // Returns 18 for Type1, 21 for Type2, and 0 for unset or any other value.
            switch (type)
            {
                case Types.Type1:
                    return 18;
                case Types.Type2:
                    return 21;
                default:
                    return 0;
            }
        }
    }
}
