/*
 * Exposes a data item and a UI item under one disposable object.
 */
using System;

namespace CALLEREX.DataBinding
{
    public interface IUICollectionItemBinder<TDATA, TUI>: IDisposable
    {
        TDATA Data { get; }
        TUI UIItem { get; }
    }

}
