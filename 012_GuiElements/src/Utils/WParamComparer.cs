/*
 * Orders StateAwareModel objects by their command's WParam, compared as unsigned numbers.
 */
namespace GuiElements.Utils
{
    using System.Collections.Generic;
    using GuiElements.Common.Models;

    /// <summary>
    /// Компаратор по WParam.
    /// </summary>
    public class WParamComparer : IComparer<object>
    {
        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            // The three checks below cover every pair of values, so this -1 is always overwritten.
            // For example, 3 vs 7 gives -1 and 7 vs 7 gives 0.
            int result = -1;

            uint xWparam = ((StateAwareModel)x).Command.WParam;
            uint yWparam = ((StateAwareModel)y).Command.WParam;

            if (xWparam < yWparam)
            {
                result = -1;
            }

            if (xWparam == yWparam)
            {
                result = 0;
            }

            if (xWparam > yWparam)
            {
                result = 1;
            }

            return result;
        }
    }
}
