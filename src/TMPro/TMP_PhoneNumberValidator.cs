/*
 * Builds a phone number one digit at a time, appending the digit along with whatever brackets,
 * spaces or hyphen belong at the current length. Characters other than 0 to 9 are rejected by
 * returning char 0. For a digit, the loop runs i from 0 up to the text length; only the case where
 * i equals the length changes the text, and pos is left at the value of the last case visited.
 * Once the text reaches 14 characters, no case appends anything, pos stays 14, and the digit is
 * still returned. Every call writes a debug log line.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function for Phone number in the format: (555) 555-5555
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            if (ch < '0' || ch > '9')
                return (char)0;

            int length = text.Length;
            // For example, with "(55" (length 3) the pass at i = 3 appends "5) ", which gives
            // "(555) " and pos 6.
            for (int i = 0; i < length + 1; i++)
                switch (i)
                {
                    case 0:
                        // An empty text starts with the bracket, so "5" becomes "(5".
                        if (i == length) text = "(" + ch;
                        pos = 2;
                        break;

                    case 1:
                        if (i == length) text = text + ch;
                        pos = 2;
                        break;

                    case 2:
                        if (i == length) text = text + ch;
                        pos = 3;
                        break;

                    case 3:
                        if (i == length) text = text + ch + ") ";
                        pos = 6;
                        break;

                    case 4:
                        // This case covers text that ends right after the third digit without ")
                        // ": "(555" becomes "(555) 5".
                        if (i == length) text = text + ") " + ch;
                        pos = 7;
                        break;

                    case 5:
                        // "(555)" gets its missing space, which gives "(555) 5".
                        if (i == length) text = text + " " + ch;
                        pos = 7;
                        break;

                    case 6:
                        if (i == length) text = text + ch;
                        pos = 7;
                        break;

                    case 7:
                        if (i == length) text = text + ch;
                        pos = 8;
                        break;

                    case 8:
                        // "(555) 55" becomes "(555) 555-".
                        if (i == length) text = text + ch + "-";
                        pos = 10;
                        break;

                    case 9:
                        // This case covers text that stops before the hyphen: "(555) 555" becomes
                        // "(555) 555-5".
                        if (i == length) text = text + "-" + ch;
                        pos = 11;
                        break;

                    case 10:
                        if (i == length) text = text + ch;
                        pos = 11;
                        break;

                    case 11:
                        if (i == length) text = text + ch;
                        pos = 12;
                        break;

                    case 12:
                        if (i == length) text = text + ch;
                        pos = 13;
                        break;

                    case 13:
                        if (i == length) text = text + ch; // Maximum reached.
                        pos = 14;
                        break;
                }

            return ch;

        }
    }
}
