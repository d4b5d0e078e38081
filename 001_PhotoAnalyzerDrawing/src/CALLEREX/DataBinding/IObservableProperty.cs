/*
 * Declares a Changed event and a generic variant adding a settable Value.
 */
using System;

namespace CALLEREX.DataBinding
{
    public interface IObservableProperty
    {
        event EventHandler Changed;
    }

    public interface IObservableProperty<T>: IObservableProperty
    {
        T Value { get; set; }
    }

}
