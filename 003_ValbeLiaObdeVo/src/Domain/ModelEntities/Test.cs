/*
 * Models a session test as a domain entity whose six values live in property objects made by one
 * property factory rather than in plain fields. The factory raises change events through the base
 * class and backs change tracking, serialization, equality and hashing. A test starts either from
 * defaults or from an object source, which supplies the entity id to the base and each value by
 * its property name.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Domain.ModelEntities
{
    /// <summary>
    /// A test of a session: when, by whom and with which instrument it was made.
    /// </summary>
    public class Test : DomainEntity, ITest, ICustomSerializable
    {
        /// <summary>
        /// The id of this type.
        /// </summary>
        public const string Moniker = "Test";

        /// <summary>
        /// Each serialized key comes from a lambda naming the property rather than from a separate
        /// literal.
        /// </summary>
        public static readonly string CreationDatePropertyName = GetPropertyName(x => x.CreationDate);

        public static readonly string ExaminerNamePropertyName = GetPropertyName(x => x.ExaminerName);

        public static readonly string InstrumentSerialNumberPropertyName = GetPropertyName(x => x.InstrumentSerialNumber);

        public static readonly string InstrumentDescriptionPropertyName = GetPropertyName(x => x.InstrumentDescription);

        public static readonly string ReliabilityPropertyName = GetPropertyName(x => x.Reliability);

        public static readonly string FacilityNamePropertyName = GetPropertyName(x => x.FacilityName);

        /// <summary>
        /// The change, serialization, equality and hash members all consult this factory.
        /// </summary>
        private PropertyFactory<Test> propertyFactory;

        private Property<DateTime> creationDateProperty;

        private Property<string> examinerNameProperty;

        private Property<ShortText> instrumentSerialNumberProperty;

        private Property<ShortText> instrumentDescriptionProperty;

        private Property<string> reliabilityProperty;

        private Property<string> facilityNameProperty;

        /// <summary>
        /// With no source, the base gives a fresh entity id and each value starts at its type
        /// default, such as DateTime.MinValue for the creation date and null for the texts.
        /// </summary>
        public Test()
        {
            CtorHelper(null);
        }

        /// <summary>
        /// The base constructor reads the entity id first, then CtorHelper reads the six values
        /// from the same source.
        /// </summary>
        public Test(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource)));
        }

        /// <summary>
        /// Creates the properties, with the values read from <paramref name="objectSource"/>, or
        /// with default values when it is null.
        /// </summary>
        private void CtorHelper(IObjectSource objectSource)
        {
            // The factory has to exist before the CreateProperty calls below, which each use it.
            this.propertyFactory = new PropertyFactory<Test>(OnPropertyChangedEvent);
            CreateProperty(CreationDatePropertyName, out this.creationDateProperty, objectSource);
            CreateProperty(ExaminerNamePropertyName, out this.examinerNameProperty, objectSource);
            CreateProperty(InstrumentSerialNumberPropertyName, out this.instrumentSerialNumberProperty, objectSource);
            CreateProperty(InstrumentDescriptionPropertyName, out this.instrumentDescriptionProperty, objectSource);
            CreateProperty(ReliabilityPropertyName, out this.reliabilityProperty, objectSource);
            CreateProperty(FacilityNamePropertyName, out this.facilityNameProperty, objectSource);
        }

        private void CreateProperty<T>(string name, out Property<T> property, IObjectSource objectSource)
        {
            // A null source skips the read and a source without the name leaves default(T), so a
            // missing value matches a new test; Choose's result is not checked.
            T value = default(T);
            objectSource?.Choose(name, out value);
            this.propertyFactory.CreateProperty(name, out property, value);
        }

        public DateTime CreationDate
        {
            get { return this.creationDateProperty.Value; }
            set { this.creationDateProperty.Value = value; }
        }

        public string ExaminerName
        {
            get { return this.examinerNameProperty.Value; }
            set { this.examinerNameProperty.Value = value; }
        }

        public ShortText InstrumentSerialNumber
        {
            get { return this.instrumentSerialNumberProperty.Value; }
            set { this.instrumentSerialNumberProperty.Value = value; }
        }

        public ShortText InstrumentDescription
        {
            get { return this.instrumentDescriptionProperty.Value; }
            set { this.instrumentDescriptionProperty.Value = value; }
        }

        public string Reliability
        {
            get { return this.reliabilityProperty.Value; }
            set { this.reliabilityProperty.Value = value; }
        }

        public string FacilityName
        {
            get { return this.facilityNameProperty.Value; }
            set { this.facilityNameProperty.Value = value; }
        }

        /// <summary>
        /// Whether <paramref name="other"/> is a test of the same kind, which a session holds only once.
        /// </summary>
        public virtual bool IsSameKind(Test other)
        {
            // Compares exact runtime types, so a derived test and a plain Test are different
            // kinds, and null is not the same kind as anything.
            return other != null && other.GetType() == GetType();
        }

        public override bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        public override bool IsChanged(string propertyName)
        {
            return this.propertyFactory.IsChanged(propertyName);
        }

        public override void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        public override void Serialize(ISerializer serializer)
        {
            // The base writes the entity id, then the factory writes the six values; the name is
            // set last, which the serializer allows since it takes the name and values in any
            // order.
            base.Serialize(serializer);
            this.propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
        }

        /// <summary>
        /// Equal when the entity ids and all values are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Test;
            // base.Equals already requires the same runtime type and entity id, so two copies with
            // one id but different examiner names are unequal.
            return other != null && base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
        }

        public override int GetHashCode()
        {
            // Combines the entity id hash with the values' hash, so tests that Equals finds equal
            // hash alike.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Fixing the lambda's input to Test lets the static fields name its members without a type
        /// argument.
        /// </summary>
        private static string GetPropertyName(Expression<Func<Test, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
