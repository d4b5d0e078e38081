/*
 * Lets bindings watch a property for changes, optionally with a typed value.
 */
using System;

namespace CALLEREX.DataBinding
{
    public interface IObservableProperty
    {
        event EventHandler Changed;
    }

    public interface IObservableProperty<T> : IObservableProperty
    {
        T Value { get; set; }
    }
}
