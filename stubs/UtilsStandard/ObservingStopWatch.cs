// Stand-in for the maker's UtilsStandard library (not available): a stopwatch.
using System.Diagnostics;

namespace UtilsStandard.Timers
{
    public class ObservingStopWatch
    {
        readonly Stopwatch sw = new Stopwatch();

        public void Restart() => sw.Restart();
        public long ElapsedMilliseconds => sw.ElapsedMilliseconds;
    }
}
