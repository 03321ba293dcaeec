/*
 * Orders strings naturally: runs of digits compare by numeric value, letters compare
 * case-insensitively, and other characters compare by ordinal value. Compare walks both strings
 * with one index each and hands each pair of digit runs to CompareNum. CompareNum uses ScanNumEnd
 * to find where each run ends and where its leading zeros stop. Null sorts before empty, and empty
 * sorts before any other string.
 */
using System;

namespace Renridor.CardioGX.Engine 
{
    public class StringLogicalComparer
    {
        public static int Compare(string s1, string s2) 
        {
            if (s1 == null && s2 == null)
                return 0;

            if (s1 == null)
                return -1;

            if (s2 == null)
                return 1;

            if (s1.Equals(string.Empty) && s2.Equals(string.Empty))
                return 0;

            if (s1.Equals(string.Empty))
                return -1;

            if (s2.Equals(string.Empty))
                return 1;

            // A string whose first character is neither a letter nor a digit sorts before one that
            // starts with a letter or digit, whatever follows.
            bool s1IsLetterOrDigit = char.IsLetterOrDigit(s1, 0);
            bool s2IsLetterOrDigit = char.IsLetterOrDigit(s2, 0);
            if (s1IsLetterOrDigit && !s2IsLetterOrDigit)
                return 1;

            if (!s1IsLetterOrDigit && s2IsLetterOrDigit)
                return -1;

            int i1 = 0, i2 = 0;
            int result;
            do 
            {
                bool s1IsDigit = char.IsDigit(s1, i1);
                bool s2IsDigit = char.IsDigit(s2, i2);
                // At any position, a non-letter sorts before a letter, and a digit sorts before a
                // non-digit.
                if (!s1IsDigit && !s2IsDigit) 
                {
                    bool s1IsLetter = char.IsLetter(s1, i1);
                    bool s2IsLetter = char.IsLetter(s2, i2);
                    if ((s1IsLetter && s2IsLetter) || (!s1IsLetter && !s2IsLetter)) 
                    {
                        if (s1IsLetter && s2IsLetter) 
                        {
                            result = char.ToLower(s1[i1]).CompareTo(char.ToLower(s2[i2]));
                        } 
                        else 
                        {
                            result = s1[i1].CompareTo(s2[i2]);
                        }
                        if (result != 0) 
                        {
                            return result;
                        }
                    } 
                    else if (!s1IsLetter && s2IsLetter) 
                    {
                        return -1;
                    } 
                    else if (s1IsLetter && !s2IsLetter) 
                    {
                        return 1;
                    }
                } 
                else if (s1IsDigit && s2IsDigit) 
                {
                    // CompareNum leaves i1 and i2 on the last digit of each run, so the increments
                    // below step past the whole number.
                    result = CompareNum(s1, ref i1, s2, ref i2);
                    if (result != 0)
                        return result;
                } 
                else if (s1IsDigit) 
                {
                    return -1;
                } 
                else if (s2IsDigit) 
                {
                    return 1;
                }
                i1++;
                i2++;

                // When every compared position matches, the string that ends first sorts first.
                if ((i1 >= s1.Length) && (i2 >= s2.Length)) 
                {
                    return 0;
                }
                else if (i1 >= s1.Length) 
                {
                    return -1;
                }
                else if (i2 >= s2.Length) 
                {
                    return 1;
                }
            } while (true);
        }

        /// <summary>
        /// Compares the digit runs starting at i1 and i2 by numeric order and leaves each index on
        /// its run's last digit. The run with more significant digits is larger, so "file9" sorts
        /// before "file10" because 1 &lt; 2. Runs with the same number of significant digits
        /// compare digit by digit.
        /// </summary>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2) 
        {
            int nzStart1 = i1, nzStart2 = i2; // nz = non zero
            int end1 = i1, end2 = i2;

            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);
            int start1 = i1; 
            i1 = end1 - 1;
            int start2 = i2; 
            i2 = end2 - 1;

            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;

            if (nzLength1 < nzLength2)
                return -1;
            else if (nzLength1 > nzLength2)
                return 1;

            for (int j1 = nzStart1, j2 = nzStart2; j1 <= i1; j1++, j2++) 
            {
                int result = s1[j1].CompareTo(s2[j2]);
                if (result != 0) 
                {
                    return result;
                }
            }

            // Runs that are numerically equal are ordered by total length, so the one with more
            // leading zeros sorts first: "007" comes before "7".
            int length1 = end1 - start1;
            int length2 = end2 - start2;
            if (length1 == length2)
                return 0;
            if (length1 > length2)
                return -1;
            return 1;
        }

        /// <summary>
        /// Sets end one past the last digit of the run and nzStart to its first non-zero digit. A
        /// run of only zeros leaves nzStart equal to end, which gives zero significant digits.
        /// </summary>
        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart) 
        {
            nzStart = start;
            end = start;
            bool countZeros = true;
            while (char.IsDigit(s, end)) 
            {
                if (countZeros && s[end].Equals('0')) 
                {
                    nzStart++;
                } 
                else countZeros = false;
                end++;
                // Stopping at the string's end keeps char.IsDigit from being called with an index
                // past the last character, which would throw.
                if (end >= s.Length) 
                {
                    break;
                }
            }
        }
    }
}
