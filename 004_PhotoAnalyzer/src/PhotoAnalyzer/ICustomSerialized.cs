/*
 * Converts objects to and from DataNode trees. Each object writes its own state into a node named
 * after its type. Reading back creates an instance from that name and lets it fill itself from the
 * node. The name comes from an ITypeNameResolver, or from the full type name when none is given,
 * so the same resolver must be used in both directions. References between objects are restored
 * through an ICustomDependencyResolver passed to each ReadFromNode call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoAnalyzer
{
    internal interface ICustomSerialized
    {
        void WriteInNode(DataNode node);

        /// <summary>
        /// Called on a freshly constructed instance; restoreIDs is passed straight through from the
        /// deserializing call.
        /// </summary>
        void ReadFromNode(DataNode node, ICustomDependencyResolver dependencyResolver, Boolean restoreIDs);
    }

    internal interface ICustomDependencyResolver
    {
        ICustomSerialized GetObject(Guid itemID, Type itemType);

        /// <summary>
        /// Every object of the given type that a reference may point to.
        /// </summary>
        IEnumerable<Object> GetObjectsOfType(Type itemType);
    }

    internal static class CustomDeserializer
    {


        /// <summary>
        /// With no resolver the node is named by the runtime type's full name, which the
        /// resolver-less Deserialize turns back into a type with Type.GetType.
        /// </summary>
        public static DataNode Serialize(this ICustomSerialized obj, ITypeNameResolver nameResolver)
        {
            return Serialize(obj, (nameResolver == null) ? obj.GetType().FullName : nameResolver.GetNameByType(obj.GetType()));
        }
        public static DataNode Serialize(this ICustomSerialized obj, String nodeName)
        {
            DataNode node = new DataNode(nodeName);
            obj.WriteInNode(node);
            return node;
        }

        public static void DeserializeFrom<T>(this ICollection<T> collection, IEnumerable<DataNode> nodes, ITypeNameResolver nameResolver, ICustomDependencyResolver dependencyResolver, Boolean restoreIDs)
            where T : ICustomSerialized
        {
            collection.Clear();
            // Replaces the contents: the collection was emptied first, and a node whose object is
            // not a T makes Cast throw partway through the loop, after earlier items were already
            // added.
            foreach (T obj in nodes.Deserialize(nameResolver, dependencyResolver, restoreIDs).Cast<T>())
            {
                collection.Add(obj);
            }
        }
        /// <summary>
        /// Clears the collection even when returning false; false means value was null or not a
        /// sequence of DataNode, so nothing was read.
        /// </summary>
        public static Boolean TryDeserializeFrom<T>(this ICollection<T> collection, Object value, ITypeNameResolver nameResolver, ICustomDependencyResolver dependencyResolver, Boolean restoreIDs)
            where T : ICustomSerialized
        {
            collection.Clear();
            if (value == null)
                return false;
            if (typeof(IEnumerable<DataNode>).IsAssignableFrom(value.GetType()) == false)
                return false;
            DeserializeFrom(collection, (IEnumerable<DataNode>)value, nameResolver, dependencyResolver, restoreIDs);
            return true;
        }

        public static ICustomSerialized Deserialize(this DataNode node, ITypeNameResolver nameResolver, ICustomDependencyResolver dependencyResolver, Boolean restoreIDs)
        {
            // The type needs a parameterless constructor; a name the resolver does not know yields
            // a null type, which Activator.CreateInstance rejects.
            ICustomSerialized obj = (ICustomSerialized)Activator.CreateInstance((nameResolver == null) ? Type.GetType(node.Name) : nameResolver.GetTypeByName(node.Name));
            obj.ReadFromNode(node, dependencyResolver, restoreIDs);
            return obj;
        }

        /// <summary>
        /// Deserializes eagerly into a list, so every node is read before the caller sees any
        /// object.
        /// </summary>
        public static IEnumerable<ICustomSerialized> Deserialize(this IEnumerable<DataNode> nodes, ITypeNameResolver nameResolver, ICustomDependencyResolver dependencyResolver, Boolean restoreIDs)
        {
            List<ICustomSerialized> list = new List<ICustomSerialized>();
            foreach (DataNode node in nodes)
            {
                list.Add(node.Deserialize(nameResolver, dependencyResolver, restoreIDs));
            }
            return list;
        }

        public static DataNode[] Serialize<T>(this IEnumerable<T> collection, ITypeNameResolver nameResolver)
            where T : ICustomSerialized
        {
            List<DataNode> list = new List<DataNode>();
            foreach (T obj in collection)
            {
                ICustomSerialized item = obj;
                list.Add(item.Serialize(nameResolver));
            }
            return list.ToArray();
        }

        /// <summary>
        /// The resolver knows only typeof(T) under its short name, so items whose runtime type is a
        /// subclass of T get no name from it.
        /// </summary>
        public static ITypeNameResolver ShortNameResolver<T>(this IEnumerable<T> collection)
            where T : ICustomSerialized
        {
            return TypeNameResolver.ShortNameResolver(typeof(T));
        }
    }
}
