/*
 * Extension methods compare doubles, and an int against a double, within a tolerance that defaults
 * to 1e-8, and a nested comparer reverses natural ordering.
 */
using System;
using System.Collections.Generic;

namespace ZalroZa.Utils
{
	public static class Comparers
	{
		public static bool IsEquals(this double first, double other, double epsilon = 0.00000001)
		{
			// With the default epsilon, 1.0 and 1.000000001 differ by 1e-9 and count as equal, so
			// IsGreaterThan and IsLessThan both return false for them.
			return Math.Abs(first - other) < epsilon;
		}
		public static bool IsGreaterThan(this double first, double other, double epsilon = 0.00000001)
		{
			return first - other > epsilon;
		}
		public static bool IsLessThan(this double first, double other, double epsilon = 0.00000001)
		{
			return first - other < -epsilon;
		}
		public static bool IsGreaterOrEqual(this double first, double other, double epsilon = 0.00000001)
		{
			return first - other >= -epsilon;
		}
		public static bool IsGreaterOrEqual(this int first, double other, double epsilon = 0.00000001)
		{
			return first - other >= -epsilon;
		}
		public static bool IsLessOrEqual(this double first, double other, double epsilon = 0.00000001)
		{
			return first - other <= epsilon;
		}

		/// <summary>
		/// используется для сортировки в обратном порядке
		/// </summary>
		public class RightSideComparer<T> : IComparer<T>
		where T : System.IComparable<T>
		{
			public int Compare(T x, T y)
			{
				// Swapping the arguments reverses the order: sorting 1, 3, 2 with it gives 3, 2,
				// 1.
				return y.CompareTo(x);
			}
		}
	}
}
