/*
 * Static helpers that write Unity vectors and quaternions as parenthesised, comma-separated text
 * with invariant-culture numbers, and parse that text back. They also sort raycast hits, search
 * for a greatest common divisor and provide a small fraction type built on that search. The parse
 * helpers strip the parentheses and split on commas, which matches the form the ToString helpers
 * write.
 */
using UnityEngine;
using System;
using System.Globalization;

public class GearMiscUtils
{

	public static string Vector2ToString(Vector2 v)
    {
		return "(" + FloatToStringFLimit(v.x, 3) + "," + FloatToStringFLimit(v.y, 3) + ")";
    }

	public static string Vector3ToString(Vector3 v)
	{
		return "(" + FloatToStringFLimit(v.x, 3) + "," + FloatToStringFLimit(v.y, 3) + "," + FloatToStringFLimit(v.z, 3) + ")";
	}

    public static Vector2 StringToVector2(string str)
    {
        str = str.Replace("(", string.Empty).Replace(")", string.Empty);
        string[] valueAry = str.Split(new char[] { ',' });
        return new Vector2(float.Parse(valueAry[0], CultureInfo.InvariantCulture), float.Parse(valueAry[1], CultureInfo.InvariantCulture));
    }

	public static Vector3 StringToVector3(string str)
	{
		str = str.Replace("(", string.Empty).Replace(")", string.Empty);
		string[] valueAry = str.Split(new char[]{','});
		float x = float.Parse(valueAry[0], CultureInfo.InvariantCulture);
		float y = float.Parse(valueAry[1], CultureInfo.InvariantCulture);
		// Two-component text, such as the output of Vector2ToString, parses with z set to 0.
		float z = (valueAry.Length > 2)? float.Parse(valueAry[2], CultureInfo.InvariantCulture):0.0f;
		return new Vector3(x, y, z);
	}

	public static string FloatToStringFLimit(float f,int limit = 3)
	{
		string str = f.ToString(CultureInfo.InvariantCulture);
		// Only values with more than two digits after the decimal point are reformatted, so
		// 0.12345 becomes "0.123" with the default limit while 1.5 stays "1.5".
		if (str.IndexOf(".") != -1 && str.Substring(str.IndexOf(".")).Length > 3)
        {
			str = f.ToString("f" + limit, CultureInfo.InvariantCulture);
		}
		return str;
	}

    public static string QuaternionToString(Quaternion q)
    {
		return "(" + FloatToStringFLimit(q.x, 3) + "," + FloatToStringFLimit(q.y, 3) + "," + FloatToStringFLimit(q.z, 3) + "," + FloatToStringFLimit(q.w, 3) + ")";
    }

    public static Quaternion StringToQuaternion(string str)
    {
        str = str.Replace("(", string.Empty).Replace(")", string.Empty);
        string[] valueAry = str.Split(new char[] { ',' });
        Quaternion q = Quaternion.identity;
		q.x = float.Parse(valueAry[0], CultureInfo.InvariantCulture);
		q.y = float.Parse(valueAry[1], CultureInfo.InvariantCulture);
		q.z = float.Parse(valueAry[2], CultureInfo.InvariantCulture);
		q.w = float.Parse(valueAry[3], CultureInfo.InvariantCulture);
        return q;
    }

	/// <summary>
	/// 统一Camera.main.ScreenPointToRay为从深到浅排序
	/// </summary>
	public static void GetOrderedRaycastAry(RaycastHit[] hitAry, Camera camera)
    {
		// Sorts the array in place by each hit point's screen-space z, its distance in front of
		// the camera, in ascending order, so the hit nearest the camera comes first.
		Array.Sort<RaycastHit>(hitAry, 
			delegate(RaycastHit hit1, RaycastHit hit2)
			{ return camera.WorldToScreenPoint(hit1.point).z.CompareTo(camera.WorldToScreenPoint(hit2.point).z); });
	}

	/// <summary>
	/// 获得最大公约数.
	/// </summary>
	public static int GetCommonDivisor(int a, int b)
	{
		int res = 1;
		// Counts down from the smaller absolute value and stops at the first common divisor; for
		// 12 and 18 it tries 12 down to 6. If either value is 0 the loop never runs and 1 is
		// returned.
		int num = (Mathf.Abs(a) > Mathf.Abs(b)) ? Mathf.Abs(b) :Mathf.Abs(a);
		for (int j = num; j >= 1; j--)
		{
			if (a % j == 0 && b % j == 0)
			{
				res = j;
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// 分数结构
	/// </summary>
	public struct Fraction
	{
		/// <summary>
		/// 分子
		/// </summary>
		public int _numerator;

		/// <summary>
		/// 分母
		/// </summary>
		public int _denominator;

		/// <summary>
		/// 整数部分
		/// </summary>
		public int _integer;

		public GameObject _powerObj;

		public Fraction(int numerator, int denominator, GameObject powerObj = null)
		{
			int gcd = GetCommonDivisor(numerator, denominator);
			_numerator = numerator / gcd;
			_denominator = denominator / gcd;
			// _integer is the whole part by integer division and _properNumerator below is the
			// remainder, so 7/2 gives 3 and 1.
			_integer = _numerator / _denominator;
			_powerObj = powerObj;
		}

		/// <summary>
		/// 获取浮点数表示
		/// </summary>
		public float _floatVal
		{
			get { return (float)_numerator / (float)_denominator; }
		}

		/// <summary>
		/// 获取真分数的分子
		/// </summary>
		public float _properNumerator
		{
			get
			{
				return _numerator % _denominator;
			}
		}
	}
	
	/// <summary>
	/// 将浮点类型转换为分数类型
	/// </summary>
	public static Fraction ConvertFloatToFraction(float fVal)
	{
		// 精确为小数点后5位
		double d = Convert.ToDouble(fVal);
		
		string[] ary = d.ToString(CultureInfo.InvariantCulture).Split (new char [] {'.'});
		int digit = 0;
		if (ary.Length>1)
		{
			digit = ary[1].Length;
		}
		// Decimal places come from the invariant text of the widened double and are capped at 5.
		// 0.75 gives 2 places, so 75/100, reduced by the divisor 25 to 3/4.
		digit = Mathf.Clamp(digit, 0, 5);
		int accuracy = Convert.ToInt32(Math.Pow(10, digit));
		int numerator = Convert.ToInt32(d * accuracy);
		int denominator = accuracy;
		int gcd = GetCommonDivisor(accuracy, numerator);
		numerator = numerator / gcd;
		denominator = denominator / gcd;
		return new Fraction(numerator, denominator, null);
	}
}
