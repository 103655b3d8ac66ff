/*
 * Lets enum members carry an alternate display string through an attribute. GetAltString reads the
 * attribute text from the member named by the value and falls back to the value's own name.
 * GetAltStringEnum does the reverse: it scans every value of an enum type and compares each one's
 * alternate string with the input.
 */
using System;
using System.Reflection;

namespace Utilities
{
    public class AltString : Attribute
    {
        private string mText;

        public string Text
        {
            get { return mText; }
        }

        public AltString(string Text)
        {
            this.mText = Text;
        }

        public static string GetAltString(Enum en)
        {
            Type type = en.GetType();
            // The lookup goes by the name from ToString, so a combined flags value or an undefined
            // value gives a name such as "A, B" or "3" that matches no member; memInfo is then
            // empty and that name is returned.
            MemberInfo[] memInfo = type.GetMember(en.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(AltString), false);
                if (attrs != null && attrs.Length > 0)
                {
                    return (((AltString)attrs[0]).Text);
                }
            }
            return (en.ToString());
        }

        public static Enum GetAltStringEnum(Type enType, string altString, bool ignoreCase)
        {
            Enum enumMatch = null;

            if (enType.IsEnum)
            {
                string tempAltString;
                // The loop never breaks, so when several values share one alternate string, the
                // last one enumerated wins.
                foreach (Enum en in Enum.GetValues(enType))
                {
                    tempAltString = GetAltString(en);

                    if (String.Compare(tempAltString, altString, ignoreCase) == 0)
                    {
                        enumMatch = en;
                    }
                }
            }
            else
            {
                throw new ArgumentException("GetAltStringEnum - Supplied type is not an enumeration");
            }

            // This is reached only for enum types; a non-enum type has already thrown
            // ArgumentException above.
            if (enumMatch == null)
            {
                throw new ArgumentOutOfRangeException("GetAltStringEnum - Supplied alternative string is not in the enumeration.");
            }

            return enumMatch;
        }
    }
}
