/*
 * Generic base that gives derived classes a shallow copy and a serializer-based deep copy, both
 * cast to T.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Contracts
{
    [Serializable]
    public abstract class IPrototype<T>
    {
        public T Clone()
        {
            return (T)this.MemberwiseClone();
        }

        public T DeepCopy()
        {
            // Round-trips the object through DataContractSerializer using its runtime type, so
            // only serialized members survive and nested objects come back as new instances.
            MemoryStream stream = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(this.GetType());
            serializer.WriteObject(stream, this);
            stream.Seek(0, SeekOrigin.Begin);
            T copy = (T)serializer.ReadObject(stream);
            stream.Close();
            return copy;
        }
    }
}
