/*
 * Builds text into one shared StringBuilder, writing numbers digit by digit instead of through the
 * framework's number formatting. Every Append overload writes to Instance, so callers clear it,
 * append pieces in order and then measure or read Instance. The signed, double and float overloads
 * all reduce to the unsigned digit writer, adding a minus sign and a fractional part where needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;

namespace LorreNor.KingSwing
{
	/// <summary>
	/// General extensions and tools to StringBuilder and formatting numbers.
	/// </summary>
	public static class StringBuilderTools
	{
		public static readonly char[] HexCharacters = new char[16] {'0', '1', '2', '3', '4', '5', '6', '7',
                                                                    '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
		public static readonly StringBuilder Instance = new StringBuilder(256);

		private static char sPadCharacter = '0';
		private static uint sFloatPrecision = 2;

        public static Vector2 Measure(Font font)
        {
            return font.MeasureText(StringBuilderTools.Instance);
        }

		public static void Append(string value)
		{
			StringBuilderTools.Instance.Append(value);
		}

		/// <summary>
		/// Counts the digits first (a do-while, so zero counts as one digit), appends
		/// max(padAmount, digits) pad characters, then overwrites the rightmost ones from last to
		/// first. For 42 with padAmount 5, '0' and base 10: there are two digits, "00000" is
		/// appended, and '2' and '4' are written into the last two places, giving "00042".
		/// </summary>
		public static void Append(System.UInt32 value, uint padAmount, char padChar, uint baseValue)
		{
			if (StringBuilderTools.Instance == null)
			{
				return;
			}

			// Digits come from HexCharacters, which holds sixteen, so larger bases are rejected.
			if (baseValue > 16)
			{
				throw new ArgumentException("Value must be less than 17.", "baseValue");
			}

			System.UInt32 numberCharCount = 0;
			System.UInt32 tmp = value;

			do
			{
				tmp /= baseValue;
				++numberCharCount;
			} while (tmp > 0);

			StringBuilderTools.Instance.Append(padChar, (int)System.Math.Max(padAmount, numberCharCount));

			int destIndex = StringBuilderTools.Instance.Length;

			while (numberCharCount > 0)
			{
				--destIndex;
				StringBuilderTools.Instance[destIndex] = StringBuilderTools.HexCharacters[value % baseValue];
				value /= baseValue;
				--numberCharCount;
			}
		}
		
		public static void Append(System.UInt32 value)
		{
			StringBuilderTools.Append(value, 0,
                                      StringBuilderTools.sPadCharacter,
                                      10);
		}

		public static void Append(System.Int32 value, uint padAmount, char padChar, uint baseValue)
		{
			if (StringBuilderTools.Instance == null)
			{
				return;
			}

			// The minus sign goes before any padding, so -7 with padAmount 3 gives "-007".
			if (value < 0)
			{
				StringBuilderTools.Instance.Append('-');
				StringBuilderTools.Append(unchecked((System.UInt32)(-1 - value + 1)), padAmount, padChar, baseValue);
			}
			else
			{
				StringBuilderTools.Append(System.Convert.ToUInt32(value), padAmount, padChar, baseValue);
			}
		}

		public static void Append(System.Int32 value)
		{
			StringBuilderTools.Append(value,
                                      0,
                                      StringBuilderTools.sPadCharacter,
                                      10);
		}

		public static void Append(System.Double value, uint decimalPlaces, uint padAmount, char padChar)
		{
			if (StringBuilderTools.Instance == null)
			{
				return;
			}

			System.Int32 numberToDisplay;

			// With no decimal places the value is rounded half away from zero, so 2.5 gives 3 and
			// -2.5 gives -3.
			if (decimalPlaces == 0)
			{
				if (value >= 0)
				{
					numberToDisplay = (System.Int32)(value + 0.5d);
				}
				else
				{
					numberToDisplay = (System.Int32)(value - 0.5d);
				}

				StringBuilderTools.Append(numberToDisplay, padAmount, padChar, 10);
			}
			else
			{
				numberToDisplay = (System.Int32)value;

				// A value between -1 and 0 truncates to 0, which carries no sign of its own, so
				// the minus is added here; -0.25 with two places gives "-0.25".
				if (value < 0 && numberToDisplay == 0)
				{
					StringBuilderTools.Instance.Append('-');
				}

                StringBuilderTools.Append(numberToDisplay, padAmount, padChar, 10);
				StringBuilderTools.Instance.Append('.');

				// The fraction is taken in decimal, so a value such as 2.3, whose binary form lies
				// just below it, still gives "2.30".
				decimal fractPart = System.Math.Abs((decimal)value - numberToDisplay);

				// Each pass shifts one more decimal digit into the integer part and writes its
				// last digit, with no rounding: a fraction of 0.789 with two places gives "78".
				do
				{
					fractPart *= 10;
					StringBuilderTools.Append((uint)fractPart % 10);
					--decimalPlaces;
				} while (decimalPlaces > 0);
			}
		}

		public static void Append(System.Double value)
		{
			StringBuilderTools.Append(value,
                                      StringBuilderTools.sFloatPrecision,
                                      0,
                                      StringBuilderTools.sPadCharacter);
		}
		
		public static void Append(System.Single value)
		{
			// Through decimal, the double keeps the float's own seven digits.
			StringBuilderTools.Append((double)(decimal)value,
                                      StringBuilderTools.sFloatPrecision,
                                      0,
                                      StringBuilderTools.sPadCharacter);
		}
		
		public static void Append(System.Single value, int decimals)
		{
			// Zero is written directly as "0", plus a point and the requested zeros, for example
			// "0.00" for two decimals.
			if (value == 0)
			{
				StringBuilderTools.Append("0");

				if (decimals > 0)
				{
					StringBuilderTools.Append(".");
				}

				for (int index = 0; index < decimals; ++index)
				{
					StringBuilderTools.Append("0");
				}

				return;
			}

			float f = (float)System.Math.Pow(10, decimals);

			// Floors to the given decimals, then prints that many.
			StringBuilderTools.Append((double)(decimal)((float)System.Math.Floor(value*f)/f), (uint)decimals, 0, StringBuilderTools.sPadCharacter);
		}

		/// <summary>
		/// Empties the shared builder so the next string starts from nothing.
		/// </summary>
		public static void Clear()
		{
            StringBuilderTools.Instance.Remove(0, StringBuilderTools.Instance.Length);
		}
	}
}
