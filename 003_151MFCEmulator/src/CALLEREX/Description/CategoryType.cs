/*
 * Describes an entity category by identifier, name and display color; EntityDescription refers to
 * it through CategoryType.
 */
using CALLEREX.Serialization;
using System;
using System.Drawing;

namespace CALLEREX.Description
{
    [NodeName("Category")]
    public class CategoryType
    {
        [PropertyName("Id")]
        [Identifier]
        public Int32 Id { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }

        [PropertyName("Color")]
        public Color Color { get; set; }
    }
}
