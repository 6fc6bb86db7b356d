/*
 * Turns a string into an altered but still readable form. Each ASCII letter is swapped for an
 * accented or lookalike character, and the result is wrapped in square brackets with groups of "
 * !!!" appended before the closing one, so the text gets longer. The single static method first
 * computes a target length from the input length. It then uses that figure both to size the
 * builder and to decide how many " !!!" groups to add.
 */
namespace Aliasing.Utilities
{
    using System.Text;

    internal static class CEnglishGarbler
    {
        /// <summary>
        /// Length is read first, so a null input throws NullReferenceException. For "Hello" the
        /// letters become Ħęľľő, the target length is 15 and two groups are added, giving "[Ħęľľő
        /// !!! !!!]".
        /// </summary>
        public static string Garble(string inputString)
        {
            int inputLength = inputString.Length;

            int maxOutputLength;
            // Inputs under ten characters get a target of triple their length, while longer ones
            // get only 30 percent extra, so short inputs grow far more in proportion.
            if (inputLength < 10)
            {
                maxOutputLength = inputLength * 2 + inputLength;
            }
            else
            {
                // The cast truncates toward zero: 15 characters gives 4.5, so 4 extra and a target
                // of 19.
                maxOutputLength = (int) (inputLength * 0.3) + inputLength;
            }

            // The target is only an initial capacity, and the builder grows if the brackets and
            // padding exceed it. For 20 characters the target is 26 but the output is 30.
            var builder = new StringBuilder(maxOutputLength);
            builder.Append("[");
            foreach (char c in inputString)
            {
                // Each of the 52 ASCII letters has its own case and is replaced by exactly one
                // char, so the letter portion keeps the input's length.
                switch (c)
                {
                    case 'A':
                        builder.Append('Å');
                        break;

                    case 'B':
                        builder.Append('ß');
                        break;

                    // Some letters, such as C here and F, M, P, Q, V, X, m, p, q, v and y below,
                    // map to themselves and appear unchanged in the output.
                    case 'C':
                        builder.Append('C');
                        break;

                    case 'D':
                        builder.Append('Đ');
                        break;

                    case 'E':
                        builder.Append('Ē');
                        break;

                    case 'F':
                        builder.Append('F');
                        break;

                    case 'G':
                        builder.Append('Ğ');
                        break;

                    case 'H':
                        builder.Append('Ħ');
                        break;

                    case 'I':
                        builder.Append('Ĩ');
                        break;

                    case 'J':
                        builder.Append('Ĵ');
                        break;

                    case 'K':
                        builder.Append('Ķ');
                        break;

                    case 'L':
                        builder.Append('Ŀ');
                        break;

                    case 'M':
                        builder.Append('M');
                        break;

                    case 'N':
                        builder.Append('Ń');
                        break;

                    case 'O':
                        builder.Append('Ø');
                        break;

                    case 'P':
                        builder.Append('P');
                        break;

                    case 'Q':
                        builder.Append('Q');
                        break;

                    case 'R':
                        builder.Append('Ŗ');
                        break;

                    case 'S':
                        builder.Append('Ŝ');
                        break;

                    case 'T':
                        builder.Append('Ŧ');
                        break;

                    case 'U':
                        builder.Append('Ů');
                        break;

                    case 'V':
                        builder.Append('V');
                        break;

                    case 'W':
                        builder.Append('Ŵ');
                        break;

                    case 'X':
                        builder.Append('X');
                        break;

                    case 'Y':
                        builder.Append('Ÿ');
                        break;

                    case 'Z':
                        builder.Append('Ż');
                        break;

                    case 'a':
                        builder.Append('ä');
                        break;

                    case 'b':
                        builder.Append('þ');
                        break;

                    case 'c':
                        builder.Append('č');
                        break;

                    case 'd':
                        builder.Append('đ');
                        break;

                    case 'e':
                        builder.Append('ę');
                        break;

                    case 'f':
                        builder.Append('ƒ');
                        break;

                    case 'g':
                        builder.Append('ģ');
                        break;

                    case 'h':
                        builder.Append('ĥ');
                        break;

                    case 'i':
                        builder.Append('į');
                        break;

                    case 'j':
                        builder.Append('ĵ');
                        break;

                    case 'k':
                        builder.Append('ĸ');
                        break;

                    case 'l':
                        builder.Append('ľ');
                        break;

                    case 'm':
                        builder.Append('m');
                        break;

                    case 'n':
                        builder.Append('ŉ');
                        break;

                    case 'o':
                        builder.Append('ő');
                        break;

                    case 'p':
                        builder.Append('p');
                        break;

                    case 'q':
                        builder.Append('q');
                        break;

                    case 'r':
                        builder.Append('ř');
                        break;

                    case 's':
                        builder.Append('ş');
                        break;

                    case 't':
                        builder.Append('ŧ');
                        break;

                    case 'u':
                        builder.Append('ū');
                        break;

                    case 'v':
                        builder.Append('v');
                        break;

                    case 'w':
                        builder.Append('ŵ');
                        break;

                    case 'x':
                        builder.Append('χ');
                        break;

                    case 'y':
                        builder.Append('y');
                        break;

                    case 'z':
                        builder.Append('ž');
                        break;

                    // Digits, punctuation, whitespace and any non-ASCII character, including each
                    // half of a surrogate pair, are copied through unchanged.
                    default:
                        builder.Append(c);
                        break;
                }
            }

            // Subtracting the input length and the two brackets leaves the room for padding within
            // the target. For 100 characters that is 130 minus 100 minus 2, which is 28.
            int exclamationCount = maxOutputLength - inputLength - 2;
            // Dividing by the four characters of one group truncates toward zero: 28 gives 7
            // groups, and the empty string's room of -2 gives 0.
            exclamationCount = exclamationCount / " !!!".Length;
            // At least two groups are always appended, so even an empty input yields "[ !!! !!!]".
            if (exclamationCount < 2)
            {
                exclamationCount = 2;
            }

            for (int i = 0; i < exclamationCount; i++)
            {
                builder.Append(" !!!");
            }

            // The closing bracket is added after the padding, so the exclamation groups sit inside
            // the brackets.
            builder.Append("]");

            return builder.ToString();
        }
    }
}
