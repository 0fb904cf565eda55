// Stand-in for the product's shared resource enums (Welririx.Resources) used by schedules.
namespace Welririx.Resources
{
    /// <summary>
    /// How often a schedule runs.
    /// </summary>
    public enum TimeScheduleType
    {
        RunNow,
        Once,
        Daily,
        Weekly,
        Monthly
    }

    /// <summary>
    /// The week of the month a monthly schedule runs in.
    /// </summary>
    public enum WeekOfMonth
    {
        None,
        First,
        Second,
        Third,
        Fourth,
        Last
    }
}
