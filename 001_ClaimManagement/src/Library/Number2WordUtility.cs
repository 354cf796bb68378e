using System;

namespace Claim_Management.Library
{
    /// <summary>
    /// Writes an amount in words for the bill and the survey report, in rupees and paise with the
    /// Indian numbering (thousand, lakh, crore). Example: 123456.78 gives "Rupees One Lakh Twenty
    /// Three Thousand Four Hundred Fifty Six and Seventy Eight Paise Only".
    /// </summary>
    public static class Number2WordUtility
    {
        private static readonly string[] Units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };

        private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        /// <summary>
        /// The amount is rounded to whole paise; paise are left out when there are none. A negative
        /// amount (an excess above the total) is written with "Minus".
        /// </summary>
        public static string AmountToWords(decimal amount)
        {
            string words = amount < 0 ? "Minus Rupees " : "Rupees ";
            amount = Math.Round(Math.Abs(amount), 2, MidpointRounding.AwayFromZero);
            long rupees = (long)Math.Truncate(amount);
            long paise = (long)((amount - rupees) * 100);

            words += NumberToWords(rupees);
            if (paise > 0)
            {
                words += " and " + NumberToWords(paise) + " Paise";
            }
            return words + " Only";
        }

        private static string NumberToWords(long number)
        {
            if (number < 20)
            {
                return Units[number];
            }
            if (number < 100)
            {
                return Tens[number / 10] + (number % 10 > 0 ? " " + Units[number % 10] : "");
            }
            if (number < 1000)
            {
                return Units[number / 100] + " Hundred" + Remainder(number % 100);
            }
            if (number < 100000)
            {
                return NumberToWords(number / 1000) + " Thousand" + Remainder(number % 1000);
            }
            if (number < 10000000)
            {
                return NumberToWords(number / 100000) + " Lakh" + Remainder(number % 100000);
            }
            return NumberToWords(number / 10000000) + " Crore" + Remainder(number % 10000000);
        }

        private static string Remainder(long number)
        {
            return number > 0 ? " " + NumberToWords(number) : "";
        }
    }
}
