/*
 * Declares two-way conversion between T1 and T2, overloaded by argument type.
 */
using System;

namespace CALLEREX.DataBinding
{
    public interface IConverter<T1, T2>
    {
        T2 Convert(T1 value);
        T1 Convert(T2 value);
    }

}
