/*
 * Declares enumerations for connection direction, connector and snap sides, and combinable snap
 * kinds, plus an internal indexed item collection contract. SnapSideType repeats
 * ConnectorSideType's four sides with the same values and adds None last.
 */
using System;

namespace PhotoAnalyzerDrawing
{
    #region Enums

    public enum ConnectionType
    {
        None,
        Output,
        Input
    }

    public enum ConnectorConnectionType
    {
        In,
        Out
    }

    public enum ConnectorSideType
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public enum SnapSideType
    {
        Left,
        Top,
        Right,
        Bottom,
        None
    }

    /// <summary>
    /// Each member is its own bit, so kinds combine with OR; None is 0.
    /// </summary>
    [Flags]
    public enum SnapType
    {
        None = 0,
        End = 0x01,
        Near = 0x02,
        Mid = 0x04,
        Center = 0x8,
        Perp = 0x10,
        Quad = 0x20,
        Inp_out = 0x40,
        /// <summary>
        /// Snapping of the block-connect tool: the inputs and outputs of blocks.
        /// </summary>
        Block = Inp_out,
    }

    public enum cLinearDimenisonType
    {
        Aligned,
        Vertical,
        Horizontal
    }
    #endregion

    #region Item interfaces

    /// <summary>
    /// Range inserts take an array, not a sequence.
    /// </summary>
    internal interface IItemCollection<T>
    {
        string ItemName { get; }
        void RemoveRange(int index, int count);
        void InsertRange(int index, T[] items);
        int Count { get; }
        void SetValue(int index, T value);
        T GetValue(int index);
        int IndexOf(T item);
    }
    #endregion
}
