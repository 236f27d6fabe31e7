/*
 * Holds the integer result codes for closing a chart: zero for success, negative values otherwise.
 */
using System;

namespace meldaRel
{
    public class CloseChartResponseType
    {
        public static Int32 Success = 0;
        public static Int32 Fail = -1;
        public static Int32 Unauthorized = -401;
    }
}
