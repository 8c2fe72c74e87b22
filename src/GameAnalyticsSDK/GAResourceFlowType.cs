/*
 * Resource flow direction values, Source or Sink, with Undefined as zero.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2,
    }
}
