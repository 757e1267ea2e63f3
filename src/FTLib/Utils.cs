using System;
using System.Data;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using FTLib;
using ValdeVan.FluidTools;
using static System.Net.WebRequestMethods;
using System.Globalization;
using System.Data.SqlTypes;
using System.Web.UI;
using System.Reflection.Emit;

namespace FTLib
{
    public static class FloatFormat
    {
        /// <summary>
        /// Преобразование к строке Float c максимумом 5 знаков после запятой без хвостов
        /// </summary>
        public static string Float(double val)
        {
            var s = string.Format("{0,5:F5}", val);
            if (s.IndexOfAny(new char[] { ',', '.' }) >= 0)
            {
                // Zeros are trimmed only when a separator exists, so 100 keeps its zeros:
                // "100.00000" becomes "100".
                s = s.TrimEnd(new char[] { '0' }).TrimEnd(new char[] { ',', '.' });
            }
            return s;
        }

        /// <summary>
        /// Преобразование к строке Float с максимумом 5 знаков после запятой без хвостов и выбранным символом - десятичной точкой
        /// </summary>
        public static string Float(double val, char dec_sep)
        {
            // Both separators are first unified to a dot, so either culture output ends with
            // dec_sep.
            return Float(val).Replace(',', '.').Replace('.', dec_sep);
        }

        /// <summary>
        /// Преобразование к строке Float стоимости с обязательными 2 знаками после запятой и дополнительным текстом для неопределённой стоимости
        /// </summary>
        public static string Price(double val, string less_zero_text)
        {
            // Any negative value counts as undefined and shows less_zero_text instead of a number.
            return val < 0 ? less_zero_text : string.Format("{0:F2}", val);
        }
    }

    //вычисление float-выражения
    public static class FloatExpression
    {
        public static bool Eval(string expression, out double res)
        {
            res = 0d;
            {
                try {
                    using (var table = new DataTable()) {
                        // The expression is stored as a computed column, so DataTable's own
                        // expression parser does the arithmetic; commas become dots because that
                        // parser reads only dots as decimal points.
                        table.Columns.Add("expr", typeof(string), expression.Replace(",", "."));
                        var row = table.NewRow();
                        table.Rows.Add(row);
                        // The computed value arrives as text in the current culture, so commas are
                        // mapped again before parsing with the fixed en-US format.
                        return (Double.TryParse(((string)row["expr"]).Replace(",", "."),
                          System.Globalization.NumberStyles.Float, _enUsNumberFormat, out res));
                    }
                }
                catch { }
            }
            // Reached only when the column or parse throws, for example on a bad expression or
            // null input; res then stays 0.
            return false;
        }
        static System.Globalization.NumberFormatInfo _enUsNumberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
    }
}
