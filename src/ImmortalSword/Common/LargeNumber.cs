/*
 * Formats a number for display: below 1000 as is, then divided by 1000 or 1000000 with the "F"
 * format and a K or M suffix.
 */
namespace ImmortalSword.Common
{
    public static class LargeNumber
    {
        public static string Dispose(double num)
        {
            if (num < 1000)
            {
                return num.ToString();
            }
            else if (num >= 1000 && num < 1000000)
            {
                return (num / 1000f).ToString("F") + "K";
            }
            else if (num >= 1000000)
            {
                return (num / 1000000f).ToString("F") + "M";
            }

            return num.ToString();
        }
    }
}
