// Stand-in for the Boo runtime helpers that the converted scripts call (Boo.Lang.Runtime.RuntimeServices).
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Equality of two boxed values: numbers compare by value whatever their type.</summary>
		public static bool EqualityOperator(object a, object b)
		{
			if (a == null || b == null) return a == b;
			if (IsNumber(a) && IsNumber(b))
				return a is float || a is double || b is float || b is double ? Convert.ToDouble(a) == Convert.ToDouble(b) : Convert.ToDecimal(a) == Convert.ToDecimal(b);
			return a.Equals(b);
		}
		public static int UnboxInt32(object o) { return Convert.ToInt32(o); }
		static bool IsNumber(object o)
		{
			switch (Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: case TypeCode.UInt32:
				case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return true;
			}
			return false;
		}
	}
}
