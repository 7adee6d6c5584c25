// Stand-in for MODAPI's timing profile: one row of timings, worked out from the profile's times.
using System;
using System.Collections.Generic;

namespace MODAPI.SPD
{
    public class Profile
    {
        internal Profile(int cycleTime, int casTime, int rcdTime, int rpTime, int rasTime)
        {
            Timing = new List<Timing> { new Timing(cycleTime, casTime, rcdTime, rpTime, rasTime) };
        }

        public IList<Timing> Timing { get; }
    }

    /// <summary>
    /// The clock in MHz and each timing in clocks, rounded up. An empty profile (cycle time 0) has
    /// an infinite clock.
    /// </summary>
    public class Timing
    {
        internal Timing(int cycleTime, int casTime, int rcdTime, int rpTime, int rasTime)
        {
            Clock = 1000000d / cycleTime;
            CAS = Clocks(casTime, cycleTime);
            RCD = Clocks(rcdTime, cycleTime);
            RPD = Clocks(rpTime, cycleTime);
            RAS = Clocks(rasTime, cycleTime);
        }

        public double Clock { get; }

        public int CAS { get; }

        public int RCD { get; }

        public int RAS { get; }

        public int RPD { get; }

        private static int Clocks(int time, int cycleTime)
        {
            return cycleTime == 0 ? 0 : (int)Math.Ceiling((double)time / cycleTime);
        }
    }
}
