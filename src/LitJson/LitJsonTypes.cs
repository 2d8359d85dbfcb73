using System;
using System.Reflection;

namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    // The package declares these internal; its public generic delegates come from the package.
    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    internal delegate object ImporterFunc(object input);

    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}
