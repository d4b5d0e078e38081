/*
 * Converts between a type and a name, in both directions.
 */
using System;

namespace PhotoAnalyzer
{
    internal interface ITypeNameResolver
    {
        String GetNameByType(Type type);

        Type GetTypeByName(String name);
    }
}
