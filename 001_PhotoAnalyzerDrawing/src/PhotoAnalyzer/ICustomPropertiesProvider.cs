/*
 * Declares a single method that yields a sequence of PropertyAccessor objects.
 */
using System.Collections.Generic;

namespace PhotoAnalyzer
{
    public interface ICustomPropertiesProvider
    {
        IEnumerable<PropertyAccessor> GetProperties();
    }

}
