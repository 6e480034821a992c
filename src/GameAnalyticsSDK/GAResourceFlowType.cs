/*
 * Direction of an analytics resource flow event, Source or Sink, with Undefined as zero.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
}
