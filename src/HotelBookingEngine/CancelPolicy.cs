#region using
using System;
using System.Collections.Generic;
#endregion
namespace HotelBookingEngine
{
    /// <summary>
    /// Cancellation deadlines as the agent sees them: every supplier date is brought forward by
    /// the agent's PrePaymentDeadline days.
    /// </summary>
    public static class CancelPolicy
    {
        /// <summary>
        /// "Free CXL until dd/MM/yyyy" for the date less the deadline days when that is after
        /// today, else "Non Refundable".
        /// </summary>
        public static string getCnxPolicy(DateTime freeUntil, int prePaymentDeadline)
        {
            DateTime until = freeUntil.Date.AddDays(-prePaymentDeadline);
            return until > DateTime.Today ? "Free CXL until " + until.ToString("dd/MM/yyyy") : "Non Refundable";
        }

        /// <summary>
        /// Sets the penalty's window to from and to less the deadline days, starting no earlier
        /// than today, and adds it to the list.
        /// </summary>
        public static void getCancelPolicyDeadLine(ref CancelPenaltyType cancelPenalty, AgentType agent, DateTime from, DateTime to, string traceId, string supplier, ref List<CancelPenaltyType> cancelPenalties)
        {
            DateTime start = from.Date.AddDays(-agent.PrePaymentDeadline);
            cancelPenalty.Start = start > DateTime.Today ? start : DateTime.Today;
            cancelPenalty.End = to.Date.AddDays(-agent.PrePaymentDeadline);
            cancelPenalties.Add(cancelPenalty);
        }

        /// <summary>
        /// One flat penalty from today until the given date; the caller writes its amount.
        /// </summary>
        public static void getDefaultCancelPolicy(ref CancelPenaltiesType cancelPolicies, DateTime until)
        {
            CancelPenaltyType penalty = new CancelPenaltyType();
            penalty.Start = DateTime.Today;
            penalty.End = until;
            penalty.AmountPercent = new AmountPercentType { BasisType = AmountPercentTypeBasisType.FlatValue };
            cancelPolicies.CancelPenalties = new[] { penalty };
        }
    }
}
