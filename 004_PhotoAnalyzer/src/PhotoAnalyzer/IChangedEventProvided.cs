using System;

namespace PhotoAnalyzer
{
    /// <summary>
    /// An edited object that tells the property grid when its values change.
    /// </summary>
    public interface IChangedEventProvided
    {
        event EventHandler Changed;
    }
}
