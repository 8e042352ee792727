/*
 * Callbacks carrying one metric statistic, one metric event, or a list of metric events.
 */
using System.Collections.Generic;

namespace prirotra.Network
{
    public delegate void MetricStatisticEvent(MetricStatistic stat);
    public delegate void MetricEventEvent(MetricEvent stat);
    public delegate void MetricEventlistEvent(List<MetricEvent> stat);
}
