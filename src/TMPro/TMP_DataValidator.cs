/*
 * Two TextMeshPro input validators. The digit validator accepts only 0 to 9: for a digit it
 * advances pos and returns the char, and for anything else it returns a zero char. The phone
 * validator also rejects non-digits, but for a digit it writes the digit into text itself,
 * together with phone-style punctuation chosen by the current text length.
 */
using System;
using UnityEngine;


namespace TMPro
{
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }


    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            if (ch < '0' || ch > '9') // Allow only numbers
                return (char)0;

            int length = text.Length;
            // Only the iteration where i equals the current length appends anything; every other
            // iteration just overwrites pos, so pos ends at the value for that length.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    // Tracing from empty text, successive digits give "(5", "(55", "(555) ",
                    // "(555) 1", and so on up to "(555) 123-4567" at length 14, with pos 2, 3, 6,
                    // 7 and so on up to 14.
                    case 0:
                        if (i == length)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length)
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length)
                            text += ch;
                        pos = 3;
                        break;
                    case 3:
                        if (i == length)
                            text += ch + ") ";
                        pos = 6;
                        break;
                    // Lengths 4, 5 and 9 handle a text such as "(555", "(555)" or "(555) 123" that
                    // lacks its separator; the separator is added before the digit.
                    case 4:
                        if (i == length)
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length)
                            text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length)
                            text += ch;
                        pos = 8;
                        break;
                    case 8:
                        if (i == length)
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length)
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length)
                            text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length)
                            text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length)
                            text += ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == length)
                            text += ch;
                        pos = 14;
                        break;
                    // At length 14 or more nothing is appended and pos stays 14 from case 13, yet
                    // ch is still returned.
                    default:
                        break;
                }
            }

            return ch;
        }
    }
}
