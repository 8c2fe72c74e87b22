using System;

namespace ProtoBuf.Meta
{
    /// <summary>
    /// Delegate type used to represent the intention of formatting
    /// a type as a string; implementations MUST be thread-safe.
    /// </summary>
    public delegate void TypeFormatEventHandler(object sender, TypeFormatEventArgs args);
}
