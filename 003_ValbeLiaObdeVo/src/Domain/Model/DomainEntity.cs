using System;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// Base of the domain's entities: an object known by its entity id, which tracks its changes
    /// and serializes itself.
    /// </summary>
    public abstract class DomainEntity : NotifyPropertyChanged, ISerializable, IChanged, IDisposable
    {
        /// <summary>
        /// Name under which the entity id is serialized.
        /// </summary>
        public const string EntityIdPropertyName = "EntityId";

        protected Guid entityId = Guid.NewGuid();

        private bool isEditable = true;

        protected DomainEntity()
        {
        }

        /// <summary>
        /// Creates a copy of <paramref name="other"/>, with its entity id. A null
        /// <paramref name="other"/> gives a new entity id.
        /// </summary>
        protected DomainEntity(DomainEntity other)
        {
            if (other != null)
            {
                this.entityId = other.entityId;
            }
        }

        /// <summary>
        /// Reads the entity id; a source without one, or a null source, gives a new entity id.
        /// </summary>
        protected DomainEntity(IObjectSource objectSource)
        {
            Guid id;
            if (objectSource != null && objectSource.Choose(EntityIdPropertyName, out id))
            {
                this.entityId = id;
            }
        }

        public Guid EntityId
        {
            get { return this.entityId; }
        }

        public virtual bool IsEditable
        {
            get { return this.isEditable; }
            set { this.isEditable = value; }
        }

        public abstract bool IsChanged();

        public abstract bool IsChanged(string propertyName);

        public abstract void ResetIsChanged();

        public virtual void Serialize(ISerializer serializer)
        {
            serializer.Write(EntityIdPropertyName, this.entityId);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Equal when of the same type and with the same entity id.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DomainEntity;
            return other != null && other.GetType() == GetType() && other.entityId == this.entityId;
        }

        public override int GetHashCode()
        {
            return this.entityId.GetHashCode();
        }

        public override string ToString()
        {
            return EntityIdPropertyName + "=" + this.entityId;
        }
    }
}
