using System;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain.ModelEntities
{
    /// <summary>
    /// The data a session holds for the fields that the user defined.
    /// </summary>
    public class UserDefinedFieldData : ICustomSerializable, ISerializable, IDisposable
    {
        /// <summary>
        /// The id of this type.
        /// </summary>
        public const string Moniker = "UserDefinedFieldData";

        public UserDefinedFieldData()
        {
        }

        public UserDefinedFieldData(IObjectSource objectSource)
        {
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
        }

        public void Dispose()
        {
        }
    }
}
