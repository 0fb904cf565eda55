// Stand-in for the product framework's extension methods (Welririx.Core.Extensions).
using System;

namespace Welririx.Core.Extensions
{
    /// <summary>
    /// Checks on dates entered for schedules.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// A start earlier than now (less one minute of slack, so "now" itself passes) fails with
        /// an error Result; otherwise p_Verified is set to the date.
        /// </summary>
        public static Result VerifyScheduleDate(this DateTime p_Date, ref DateTime p_Verified)
        {
            Result l_Result = Result.Success;
            if (p_Date < ServerApplication.GetDateNow().AddMinutes(-1))
            {
                l_Result += new Result(1, ResultSeverity.Error, "The start date and time is already past.");
            }
            else
            {
                p_Verified = p_Date;
            }
            return l_Result;
        }
    }
}
