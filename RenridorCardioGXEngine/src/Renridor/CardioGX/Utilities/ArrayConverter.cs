/*
 * Formats arrays as text for log-style output, printing each value with its hexadecimal form in
 * parentheses and ending every entry with a comma and space.
 */
using System;

namespace Renridor.CardioGX.Utilities
{
    internal static class ArrayConverter
    {
        /// <summary>
        /// Converts Array2D to string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="p"></param>
        /// <returns></returns>
        internal static string Array2DToString<T>(T[][] p)
        {
            string form = string.Empty;
            // p[0] holds labels and p[1] holds values, paired by index; fewer than two rows prints
            // "null", and an empty second row prints the row count. Example: {1} and {255} give "1
            // 255 (FF), ".
            if (p != null && p.Length > 1)
            {
                if (p[1] != null && p[1].Length > 0)
                {
                    ulong l;
                    for (int i = 0; i < p[1].Length; i++)
                    {
                        // A value that does not parse as ulong leaves l at 0, so its hex shows 0.
                        ulong.TryParse(p[1][i].ToString(), out l);
                        form += p[0][i].ToString() + " " + p[1][i].ToString() + " (" + l.ToString("X") + "), ";
                    }
                }
                else
                {
                    form = "Length=" + p.Length;
                }
            }
            else
            {
                form = "null";
            }
            return form;
        }

        /// <summary>
        /// Converts array to string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="p"></param>
        /// <returns></returns>
        internal static string ArrayToString<T>(T[] p)
        {
            string form = string.Empty;
            if (p != null && p.Length > 0)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    string h = string.Empty;
                    if (p.GetType() == typeof(byte))
                    {
                        byte u = Convert.ToByte(p[i].ToString());
                        h = u.ToString("X");
                    }
                    else
                    {
                        // Negative or non-integer text makes Convert.ToUInt64 throw: 26 prints as
                        // "26 (1A), " but -1 fails.
                        ulong l = Convert.ToUInt64(p[i].ToString());
                        h = l.ToString("X");
                    }
                    form += p[i].ToString() + " (" + h + "), ";
                }
            }

            return form;
        }
    }
}
