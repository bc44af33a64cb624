/*
 * Date helpers for quarter boundaries and Base64 text decoding; each method is static and
 * independent, and none holds state.
 */
using System;
using System.Xml.Xsl;
using System.Windows.Forms;
namespace Ralsavel.eDeklaracje.BO 
{
    using System;
    using System.Text;
    using System.Xml.XPath;


    internal class DateUtils
    {
        /// <summary>
        /// Get Start Time for Year and Quarter
        /// </summary>
        public static DateTime GetStartOfQuarter(int year, int qtr)
        {
            // Quarters map to their first month (1→January, 2→April, 3→July); any other qtr value,
            // including 0 or 5, falls through to October 1.
            if (qtr == 1)
                return new DateTime(year, 1, 1);
            else if (qtr == 2)
                return new DateTime(year, 4, 1);
            else if (qtr == 3)
                return new DateTime(year, 7, 1);
            else
                // Must be 4
                return new DateTime(year, 10, 1);
        }

        /// <summary>
        /// Get End Time for Year and Quarter
        /// </summary>
        public static DateTime GetEndOfQuarter(int year, int qtr)
        {
            // DaysInMonth supplies the last day, so quarter 1 ends on March 31 and quarter 2 on
            // June 30; any qtr other than 1–3 yields December 31.
            if (qtr == 1)
                return new DateTime(year, 3, DateTime.DaysInMonth(year, 3));
            else if (qtr == 2)
                return new DateTime(year, 6, DateTime.DaysInMonth(year, 6));
            else if (qtr == 3)
                return new DateTime(year, 9, DateTime.DaysInMonth(year, 9));
            else
                // Must be 4
                return new DateTime(year, 12, DateTime.DaysInMonth(year, 12));
        }

        public static string DecodeFrom64(string encodedData)
        {
            // Throws FormatException when the input is not valid Base64.
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            // Bytes are read as ASCII, so any byte above 127 becomes a question mark.
            string returnValue =
               System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
            return returnValue;
        }



    }
}
