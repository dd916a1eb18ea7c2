/*
 * Deep-copies an object by serializing it with BinaryFormatter into a memory stream and reading it
 * back, so the copy shares no references with the source.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuadaLor.Core.NET
{
    public static class Cloner
    {
        public static T DeepClone<T>(T obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                throw new System.ArgumentNullException("obj", "Object cannot be null.");
            }

            // This checks only the [Serializable] mark on T itself; a field of a non-serializable
            // type still makes Serialize throw.
            if (!typeof(T).IsSerializable)
            {
                throw new System.InvalidOperationException("The type must be serializable.");
            }

            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewinds to the start so Deserialize reads what Serialize just wrote.
                ms.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
