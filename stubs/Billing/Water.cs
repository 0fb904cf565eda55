// Stand-in for the Water Meter Management module's routes and reading cycles (Welririx.MeterManagement.Water).
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.MeterManagement.Water
{
    /// <summary>A meter reading cycle.</summary>
    public interface IReadingCycle : ICodeComponent
    {
    }

    /// <summary>A meter reading cycle of the store's ReadingCycle table.</summary>
    public class ReadingCycle : CodeComponent, IReadingCycle
    {
        public ReadingCycle() : base("ReadingCycle")
        {
        }
    }

    /// <summary>
    /// A meter reading route; key 1 means none.
    /// </summary>
    public interface IRoute
    {
        int RouteKey { get; set; }
        string RouteId { get; set; }
        IReadingCycle ReadingCycle { get; }

        Result LoadByKey();
        Result LoadByID();
        Result Clear();
    }

    /// <summary>
    /// A route of the store's Route table (RouteKey, RouteId, ReadingCycle code).
    /// </summary>
    public class Route : IRoute
    {
        private int m_iRouteKey;
        private string m_sRouteId;
        private readonly IReadingCycle m_ReadingCycle = new ReadingCycle();

        public Route()
        {
            Clear();
        }

        public int RouteKey
        {
            get { return m_iRouteKey; }
            set { m_iRouteKey = value; }
        }

        public string RouteId
        {
            get { return m_sRouteId; }
            set { m_sRouteId = value; }
        }

        public IReadingCycle ReadingCycle
        {
            get { return m_ReadingCycle; }
        }

        /// <summary>Loads the route of RouteKey; none gives Result.NoDataFound.</summary>
        public Result LoadByKey()
        {
            return Load("RouteKey", m_iRouteKey);
        }

        /// <summary>Loads the route of RouteId; none gives Result.NoDataFound.</summary>
        public Result LoadByID()
        {
            return Load("RouteId", m_sRouteId);
        }

        public Result Clear()
        {
            m_iRouteKey = 1;
            m_sRouteId = NullDefault.StringDefault;
            return m_ReadingCycle.Clear();
        }

        private Result Load(string p_sColumn, object p_Value)
        {
            Result l_Result = Result.Success;
            lock (DataStore.SyncRoot)
            {
                DataRow l_Row = DataStore.FindRow("Route", p_sColumn, p_Value);
                if (l_Row == null)
                {
                    l_Result += Result.NoDataFound;
                }
                else
                {
                    m_iRouteKey = Converter.CastToInt(l_Row["RouteKey"]);
                    m_sRouteId = Converter.CastToString(l_Row["RouteId"]);
                    m_ReadingCycle.Code = Converter.CastToString(l_Row["ReadingCycle"]);
                    Result l_CycleResult = m_ReadingCycle.LoadByKey();
                    if (!l_CycleResult.IsSuccess)
                    {
                        l_Result += l_CycleResult;
                    }
                }
            }
            return l_Result;
        }
    }
}
