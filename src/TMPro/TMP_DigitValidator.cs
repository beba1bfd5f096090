using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function for a digits between 0 and 9
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Digits are always appended at the end, whatever the caret position. Returning
            // (char)0 rejects the key.
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;

            }
            return (char)0;
        }
    }
}
