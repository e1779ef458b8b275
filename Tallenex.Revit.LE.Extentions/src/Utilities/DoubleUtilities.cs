using System;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class DoubleUtilities
    {
        /// <summary>
        /// Truncates toward zero to 3 decimals: 1.23456 becomes 1.234, and -1.2349 becomes -1.234.
        /// Values whose scaled result exceeds the int range overflow.
        /// </summary>
        public static double RoundTruncate(double value)
        {
            return ((int)(value*1000))/1000.0;
        }
        
        /// <summary>
        /// Округление дробной часть числа по децимальным значениям
        /// </summary>
        /// <param name="value"></param>
	  /// <param name="decimals">Например 10.0, 100.0, 1000.0</param>
        /// <returns></returns>
	   public static double RoundTruncate( double value, double decimals)
        {
            // The decimals argument is a scale factor, not a digit count: value 2.567 with 100.0
            // gives 2.56.
            return ((int)(value * decimals)) / decimals;
        }

        /// <summary>
        /// Округление числа по децимальным значениям
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static double RoundOff(double value, double decimals)
        {
            // Rounds to the nearest multiple of the step. For example, 17 with 5 gives 4*5=20.
            // Math.Round ties go to even, so 12.5 with 5 gives 2*5=10. The step is multiplied as a
            // double, so fractional steps and steps below 1 are honoured.
            var temp = (int)Math.Round(value / decimals) * decimals;
            return System.Convert.ToDouble(temp);
        }


        public static bool IsDoublesEqual(this double d1, double d2)
        {
            // This is an absolute tolerance of 0.0001 in whatever units the values carry.
            if (Math.Abs(d1 - d2) < 0.0001)
            {
                return true;
            }

            return false;
        }

    }
}
