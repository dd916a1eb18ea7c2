/*
 * Pairs a numeric ID with a name; both are fixed by the constructor, because the setters are
 * private.
 */
namespace QuadaLor.Core
{
    public class TypeInfo
    {
        public TypeInfo(uint id, string name)
        {
            ID = id;
            Name = name;
        }
        public string Name { get; private set; }
        public uint ID { get; private set; }
    }
}
