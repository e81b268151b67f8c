/*
 * Sequence and matrix helpers for wideband calibration data. They fill lists step by step, combine
 * sequences element-wise, reorder and add complex samples in fixed groups, and render complex data
 * as Matlab-style assignment text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    public static class WbCalibrationExtensions
    {
        /// <summary>
        /// Overwrites the list in place and ignores its old contents. For example, 3 elements with
        /// initial 1 and x=&gt;x*2 become 1, 2, 4.
        /// </summary>
        public static void ConvertInPlaceFromPrevious<T>(this IList<T> source, T initial, Func<T, T> projection)
        {
            if (source.Count == 0) return;
            source[0] = initial;
            for (var i = 1; i < source.Count; i++)
            {
                source[i] = projection(source[i - 1]);
            }
        }

        public static IEnumerable<TResult> ZipThree<T1, T2, T3, TResult>
            (this IEnumerable<T1> source, IEnumerable<T2> second,
            IEnumerable<T3> third,
            Func<T1, T2, T3, TResult> func)
        {
            // Stops at the end of the shortest sequence, and the using blocks dispose all three
            // enumerators even if iteration stops early.
            using (var e1 = source.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            using (var e3 = third.GetEnumerator())
                while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext())
                    yield return func(e1.Current, e2.Current, e3.Current);
        }

        public static IEnumerable<Complex> Flatten(this Complex[][] matrix)
        {
            // Walks a fixed 4-by-512 layout column by column, giving [0][0], [1][0], [2][0],
            // [3][0], [0][1] and so on. Each row needs at least 512 entries.
            for (int j = 0; j < 512; j++)
                for (int i = 0; i < 4; i++)
                    yield return matrix[i][j];
        }

        private static Complex Sum(this IEnumerable<Complex> values)
        {
            return values.Aggregate(new Complex(0, 0), (current, complex) => current + complex);
        }

        /// <summary>
        /// Adds each run of four consecutive values, so after Flatten each output is the sum of the
        /// four rows for one column. A length that is not a multiple of four makes the indexing run
        /// past the end and throw.
        /// </summary>
        public static IEnumerable<Complex> Sum4(this IEnumerable<Complex> values)
        {
            var valuesList = values.ToArray();

            for (int i = 0; i < valuesList.Length;)
            {
                yield return valuesList[i++] + valuesList[i++] + valuesList[i++] + valuesList[i++];
            }
        }

        /// <summary>
        /// Adds consecutive blocks, so 1 to 6 with blockSize 2 gives 3, 7, 11. GetRange throws when
        /// the count is not a multiple of blockSize.
        /// </summary>
        public static double[] Sum(this IEnumerable<double> values, int blockSize)
        {
            var list = values.ToList();
            var result = new List<double>();
            for (var i = 0; i < list.Count; i += blockSize) result.Add(list.GetRange(i, blockSize).Sum());
            return result.ToArray();
        }

        /// <summary>
        /// Produces a Matlab row vector such as name = [1+2*i,3+-4*i]; where a negative imaginary
        /// part appears after the plus sign.
        /// </summary>
        public static string ToString(this IEnumerable<Complex> array, string varName)
        {
            var items = string.Join(",", array.Select(c => c.ToMatlabString()).ToArray());
            return varName + " = [" + items + "];";
        }

        /// <summary>
        /// Rows are separated by semicolons and entries within a row by commas, forming a Matlab
        /// matrix literal.
        /// </summary>
        public static string ToString(this IEnumerable<IEnumerable<Complex>> matrix, string varName)
        {
            var rows = string.Join(";", matrix.Select(row => string.Join(",", row.Select(c => c.ToMatlabString()).ToArray())).ToArray());
            return varName + " = [" + rows + "];";
        }

        private static string ToMatlabString(this Complex complex)
        {
            // The invariant culture keeps a dot as the decimal separator, whatever the machine's
            // locale.
            return complex.Real.ToString(CultureInfo.InvariantCulture) + "+" + complex.Imaginary.ToString(CultureInfo.InvariantCulture) + "*i";
        }
    }
}
