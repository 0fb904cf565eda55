/*
 * Describes a delinquency run as callers see it. Its key, description, process type and
 * auto-decrement flag can be set, while its filter components, initiator, batch schedule, phase
 * times and counts are read-only. Its methods load, clear, schedule and halt the run, and read
 * back its user and system exceptions, its batch manager log and the histories of the accounts it
 * changed.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.Core.ServerTasksScheduling;
using Welririx.MeterManagement.Water;

namespace Welririx.Billing
{
    /// <summary>
    /// A delinquency run: its filters, its schedule, its counts and phase times, and what it changed.
    /// </summary>
    public interface IDelinquencyRun
    {
        int DelinquencyRunKey { get; set; }
        string Description { get; set; }
        DelinquencyProcessType DelinquencyProcessType { get; set; }
        bool IsAutoDecAndResolve { get; set; }

        /// <summary>
        /// Filters are exposed here as components, not as the codes and keys that a
        /// DelinquencyTaskCondition holds.
        /// </summary>
        IBillType BillType { get; }
        IClass AccountClass { get; }
        IArea AccountArea { get; }
        IAccountGroup AccountGroup { get; }
        ISubGroup AccountSubGroup { get; }
        ICycle AccountBillingCycle { get; }
        IRoute WaterMeterAddressRoute { get; }
        IReadingCycle WaterMeterReadingCycle { get; }

        IEmployee InitiatedBy { get; }
        DateTime InitiatedDateTime { get; set; }
        BatchSchedule Schedule { get; }

        DateTime StartEntryRun { get; }
        DateTime EndEntryRun { get; }
        DateTime StartAdvancementRun { get; }
        DateTime EndAdvancementRun { get; }
        int NumberOfEntryAccounts { get; }
        int NumberOfAdvancedAccounts { get; }
        int NumberOfExceptions { get; }
        int TotalNumberOfAccounts { get; }

        bool IsLoaded { get; }
        bool IsProcessing { get; }

        Result Clear();
        Result LoadByKey();
        Result ScheduleDelinquencyRun(int p_iCommitNumber);
        Result HaltThisRun(ref string p_sResourceID, ref bool p_bValid);
        Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_hashInfo);

        DataTable LoadUserExceptions();
        IBatchProcessingLogCollection LoadSystemExceptions();
        /// <summary>
        /// Fills the collection that the caller passes by reference, unlike the other Load methods,
        /// which return what they load.
        /// </summary>
        Result LoadDelinquencyHistories(ref IDelinquencyHistoryCollection p_objHistories);
        DataTable LoadBatchManagerLog();
    }
}
