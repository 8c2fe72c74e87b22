namespace ProtoBuf
{
    /// <summary>
    /// Indicates the resolution of a date/time value.
    /// </summary>
    internal enum TimeSpanScale
    {
        /// <summary>
        /// Measured as a fixed multiple of 24 hours (ignoring daylight savings and leap-seconds)
        /// </summary>
        Days = 0,
        /// <summary>
        /// Measured as a fixed multiple of 3600 seconds (ignoring daylight savings and leap-seconds)
        /// </summary>
        Hours = 1,
        /// <summary>
        /// Measured as a fixed multiple of 60 seconds (ignoring leap-seconds)
        /// </summary>
        Minutes = 2,
        /// <summary>
        /// Measured as fixed multiples of one second
        /// </summary>
        Seconds = 3,
        /// <summary>
        /// Measured as fixed multiples of one millisecond
        /// </summary>
        Milliseconds = 4,
        /// <summary>
        /// Measured as fixed multiples of 100 nanoseconds
        /// </summary>
        Ticks = 5,
        /// <summary>
        /// Not an actual scale - represents the minimum and maximum values supported by the default scale
        /// </summary>
        MinMax = 15
    }
}
