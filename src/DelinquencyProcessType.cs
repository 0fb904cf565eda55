namespace Welririx.Billing
{
    /// <summary>
    /// What a delinquency run does. The entry page, the task page and the info viewer each name
    /// the same three kinds in their own words, so each kind has several names with one value.
    /// </summary>
    public enum DelinquencyProcessType
    {
        /// <summary>No processing.</summary>
        No_Process = 0,
        toStringNotUsed = 0,

        /// <summary>Entry: accounts with a past-due amount enter delinquency.</summary>
        EntryOnly = 1,
        Start = 1,
        DelinquencyCycleAssignment = 1,

        /// <summary>Advancement: delinquent accounts move up a stage or are resolved.</summary>
        AdvanceOnly = 2,
        UNUSED = 2,
        Advancement = 2,

        /// <summary>Advancement, then entry.</summary>
        Full = 3,
        Reset = 3,
        Both = 3
    }
}
