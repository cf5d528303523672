using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public partial class a
{
    public a()
    {
    }

    /// <summary>
    /// Reads the input as groups of three space-separated numbers, so the token count must be a
    /// multiple of three or the group lookups run past the end of the array and throw.
    /// </summary>
    public static string DecodeText(string encoded)
    {
        int index;
        double pi;
        string result = string.Empty;
        
        pi = 3.1415;
        string[] parts = encoded.Split(' ');

        int start = 0;
        int last = parts.GetUpperBound(0);
        index = start;
        for (; index <= last; index = checked(index + 3))
        {
            // The year and month terms cancel, so which branch is taken depends only on the third
            // token of each group and not on the current date.
            if (((Conversions.ToDouble(Conversions.ToInteger(parts[index + 2]) / (double)(int)Math.Round(pi)) / DateAndTime.Year(DateAndTime.Now)) * DateAndTime.Year(DateAndTime.Now)) == ((((11.0 * (double)(int)Math.Round(pi)) * (double)DateAndTime.Month(DateAndTime.Now)) / (double)DateAndTime.Month(DateAndTime.Now))))
            {
                // Both branches multiply by GetFactor, and the checked context makes an
                // overflowing product throw instead of wrapping.
                result += Conversions.ToString(Strings.ChrW(checked((int)Math.Round(Conversions.ToDouble(parts[index]) + 255.0) * GetFactor(Conversions.ToInteger(parts[index + 1])))));
            }
            else
            {
                result = result + Conversions.ToString(Strings.Chr(checked(Conversions.ToInteger(parts[index]) * GetFactor(Conversions.ToInteger(parts[index + 1])))));
            }
        }

        string decoded = result;
        return decoded;
    }

    /// <summary>
    /// Returns 2 for even values (including zero and negatives) and 1 for odd ones.
    /// </summary>
    public static int GetFactor(int value)
    {
        int factor = Conversions.ToInteger(Interaction.IIf(
            (value/(double)2 == Math.Round(value/(double) 2)),
            2,
            1));

        int s = factor;
        return s;
    }
}
