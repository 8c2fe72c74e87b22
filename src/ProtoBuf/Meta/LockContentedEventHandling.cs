namespace ProtoBuf.Meta
{
    /// <summary>
    /// Indicates that a thread was blocked for a significant period of time when trying
    /// to obtain a lock - this may indicate unexpected complexity inside the object
    /// model, usually when initially serializing.
    /// </summary>
    public delegate void LockContentedEventHandler(object sender, LockContentedEventArgs args);
}
