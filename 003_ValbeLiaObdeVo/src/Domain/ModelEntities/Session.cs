#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Properties;
using ValbeLia.ObdeVo.Util;

#endregion

namespace ValbeLia.ObdeVo.Domain.ModelEntities
    {
    /// <summary>
    /// A session is a set of tests along with information
    /// about the subject, facility, and so on.
    /// </summary>
    public class Session : DomainEntity, ISession<Test>
        {
        #region Public Class Members

        /// <summary>
        /// For logging groups of similarly defined methods.
        /// </summary>
        public static readonly string GenericDescriptionPhrase = Properties.Resources.SessionPhrase;

        /// <summary>
        /// Property name of the creation date.
        /// </summary>
        public static readonly string CreationDatePropertyName = GetPropertyName(x => x.CreationDate);

        /// <summary>
        /// Property name property of the tests property.
        /// </summary>
        public static readonly string TestsPropertyName = GetPropertyName(x => x.Tests);

        /// <summary>
        /// Property name of the session infos.
        /// </summary>
        public static readonly string SessionInfosPropertyName = GetPropertyName(x => x.SessionInfos);

        /// <summary>
        /// Property name of the bit used to determine waether or not the session
        /// is locked for editing.
        /// </summary>
        public static readonly string IsLockedPropertyName = GetPropertyName(x => x.IsLocked);

        /// <summary>
        /// Property name of user defined fields data.
        /// </summary>
        public static readonly string UserDefinedFieldsPropertyName = GetPropertyName(x => x.UserDefinedFields);

        /// <summary>
        /// The id of this type.
        /// </summary>
        public const string Moniker = "Session";

        /// <summary>
        /// The Version string for this database classs.
        /// </summary>
        private const string VersionValue = "1.3";

        #endregion

        #region Construction

        /// <summary>
        /// Create an empty session instance.
        /// </summary>
        public Session()
            {
            CtorHelper(new DelegateValueChooser<ISession<Test>>(new Initializer { CreationDate = DateTime.Now }));
            }

        /// <summary>
        /// Create a session based on the provided session.
        /// </summary>
        /// <param name="sessionToClone">Session to clone.</param>
        /// <param name="cloneSessionInfos">Set to true to clone the session infos.</param>
        public Session(
            Session sessionToClone,
            bool cloneSessionInfos = false)
            : base(sessionToClone)
            {
            CtorHelper(
                new DelegateValueChooser<ISession<Test>>(
                    ArgumentUtil.VerifyMandatoryArgument(
                        sessionToClone,
                        "sessionToClone")),
                cloneSessionInfos);
            }

        /// <summary>
        /// Create a session from a streamable object source.
        /// This constructor excercises the session version
        /// manager.
        /// </summary>
        public Session(IObjectSource objectSource)
            : base(objectSource)
            {
            // The version read here picks the chooser; OnCompletion must run after CtorHelper so
            // migrations see the created properties, and ResetIsChanged comes last so loading or
            // migrating does not leave the session marked changed.
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
            this.propertyFactory.ResetIsChanged();
            }

        /// <summary>
        /// Create a session from a streamable object source with
        /// extra tests to deserialize.
        /// This constructor excercises the session version
        /// manager.
        /// </summary>
        public Session(
            IObjectSource objectSource,
            IEnumerable<Test> extraTestsAssociatedWithThisSession)
            : base(objectSource)
            {
            // Same order as the single-source constructor, with the extra tests appended before
            // OnCompletion so a migration also stamps them.
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            CtorHelper(valueChooser);
            if (extraTestsAssociatedWithThisSession != null)
                {
                // Both the property list and the working list get the extra tests; CtorHelper
                // already copied the property into the working list, so adding to only one would
                // let them drift apart.
                this.testsProperty.Value.AddRange(extraTestsAssociatedWithThisSession);
                this.tests.AddRange(extraTestsAssociatedWithThisSession);
                }
            valueChooser.OnCompletion(this);
            this.propertyFactory.ResetIsChanged();
            }

        private readonly List<Test> tests = new List<Test>();

        private readonly List<ISessionInfo> sessionInfos = new List<ISessionInfo>();

        /// <summary>
        /// Shared constructor logic: creates the properties from the
        /// provided value chooser and fills the working lists.
        /// </summary>
        private void CtorHelper(
            IValueChooser<ISession<Test>> initialValueChooser,
            bool cloneSessionInfos = false)
            {
            // The factory routes every property change to OnPropertyChangedEvent; all properties
            // must be created through it so locking, change tracking, equality and serialization
            // cover them.
            this.propertyFactory = new PropertyFactory<Session>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(
                CreationDatePropertyName,
                out this.creationDateProperty,
                initialValueChooser.Choose(x => x.CreationDate));
            this.propertyFactory.CreateProperty(
                TestsPropertyName,
                out this.testsProperty,
                initialValueChooser.Choose(x => x.Tests));
            this.propertyFactory.CreateProperty(
                SessionInfosPropertyName,
                out this.sessionInfosProperty,
                initialValueChooser.Choose(x => x.SessionInfos));
            this.propertyFactory.CreateProperty(
                IsLockedPropertyName,
                out this.isLockedProperty,
                initialValueChooser.Choose(x => x.IsLocked));
            this.propertyFactory.CreateProperty(
                UserDefinedFieldsPropertyName,
                out this.userDefinedFieldsProperty,
                initialValueChooser.Choose(x => x.UserDefinedFields));

            // normally since we don't expose the underlying List property, this is all done in the UpdateTestsProperty
            // (and UpdateSessionInfosProperty) method, however, we don't have our tests (or session infos) deserialized yet,
            // since we don't take care of this the first time we cut a new revision of one of these entity objects
            // we will loose the the deserialized session infos, so initialize the fields here then deserialized into
            // it below, (see also: AddHistoricalTests).
            this.tests.AddRange(this.testsProperty.Value);

            // If we are cloning the session info objects.
            if (!cloneSessionInfos)
                    {
                    this.sessionInfos.AddRange(this.sessionInfosProperty.Value);
                    }
            else
                    {
                    // Clone general session info (3) and clinical session info (4) if needed (3).
                    if (this.sessionInfosProperty?.Value != null &&
                        this.sessionInfosProperty.Value.Count >= 4)
                            {
                            // Position matters here: entries 2 and 3 are rebuilt as new general
                            // and clinical infos with copied comments, while entries 0 and 1 are
                            // shared by reference with the source session.
                            var copyGeneralSessionInfo = this.sessionInfosProperty.Value[2].Comments == null
                                ? null
                                : string.Copy(this.sessionInfosProperty.Value[2].Comments);

                            var generalSessionInfo = new GeneralSessionInfo { Comments = copyGeneralSessionInfo };

                            var copyClinicalSessionInfo = this.sessionInfosProperty.Value[3].Comments == null
                                ? null
                                : string.Copy(this.sessionInfosProperty.Value[3].Comments);

                            var clinicalSessionInfo = new ClinicalSessionInfo { Comments = copyClinicalSessionInfo };
                            // The rebuilt list keeps the original order, so index-based readers
                            // see the same four slots; entries past the fourth are dropped.
                            this.sessionInfos.Add(this.sessionInfosProperty.Value[0]);
                            this.sessionInfos.Add(this.sessionInfosProperty.Value[1]);
                            this.sessionInfos.Add(generalSessionInfo);
                            this.sessionInfos.Add(clinicalSessionInfo);
                            // The property holds the same infos, so SessionInfos and Serialize see the copies.
                            this.sessionInfosProperty.Value.Clear();
                            this.sessionInfosProperty.Value.AddRange(this.sessionInfos);
                            }
            else
                            {
                            // With fewer than four infos no copy is made and the source infos are
                            // shared as they are.
                            if (this.sessionInfosProperty?.Value != null)
                                    {
                                    this.sessionInfos.AddRange(this.sessionInfosProperty.Value);
                                    }
                            }
                    }

            // A loaded or cloned locked session starts read-only; this sets the editable flags
            // directly because the IsEditable setter refuses any change once locked.
            if (this.isLockedProperty.Value)
                {
                this.propertyFactory.SetAllPropertiesIsEditable(false);
                base.IsEditable = false;
                }
            }

        /// <summary>
        /// Version controlled instantiation control.
        /// Knows about what data is available according to it's version.
        /// </summary>
        private static DeserializerValueChooser<ISession<Test>> CreateValueChooser(IObjectSource objectSource)
            {
            var version = SerializableUtil.ReadVersion(objectSource);
            // A null version is treated as the oldest format; anything not matched is assumed to
            // come from a newer release and is rejected rather than read partly.
            if (version == Session.VersionValue)
                {
                return new DeserializerValueChooser<ISession<Test>>(objectSource);
                }
            else if (version == null || Version10ToVersion13.OldVersionValue == version)
                {
                return new Version10ToVersion13(objectSource);
                }
            else if (Version11ToVersion13.OldVersionValue == version)
                {
                return new Version11ToVersion13(objectSource);
                }
            else if (Version12ToVersion13.OldVersionValue == version)
                {
                return new Version12ToVersion13(objectSource);
                }
            else
                {
                throw new ValbeLia.ObdeVo.Framework.FrameworkException(
                    SerializableUtil.NewerDataPhrase,
                    GenericDescriptionPhrase);
                }
            }

        private class Version10ToVersion13 : DeserializerValueChooser<ISession<Test>>
            {
            public const string OldVersionValue = "1.0";

            private const string OldFacilityNamePropertyName = "CompanyLocationTester";

            private const string OldDatePropertyName = "Date";

            private const string OldExaminerNamePropertyName = "Tester";

            private const string OldInstrumentSerialNumberPropertyName = "InstrumentSerialNumber";

            private const string OldInstrumentDescriptionPropertyName = "InstrumentDescription";

            private const string OldReliabilityPropertyName = "Reliability";

            public Version10ToVersion13(IObjectSource objectSource)
                : base(objectSource)
                {
                // This field is assigned explicitly so OnCompletion can read the old session-level
                // values that no longer have matching properties.
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != null && OldVersionValue != version)
                    {
                    throw new ValbeLia.ObdeVo.Framework.FrameworkException(
                        SerializableUtil.NewerDataPhrase,
                        GenericDescriptionPhrase);
                    }
                }

            public override Func<string, List<TResult>> Choose<TResult>(Func<ISession<Test>, IEnumerable<TResult>> f)
                {
                var baseFunc = base.Choose(f);
                // Version 1.0 stored tests without the current tests property name, so the tests
                // list is gathered from all child objects instead of read by name.
                return (name) => (TestsPropertyName != name) ? baseFunc(name) : ChooseAll<TResult>();
                }

            /// <summary>
            /// On completion, copy the old session property fields into the new tests property fields.
            /// </summary>
            public override void OnCompletion(ISession<Test> session)
                {
                // In 1.0 the date, examiner, instrument, reliability and facility lived on the
                // session; they are pushed down onto every test, and each test's change flag is
                // reset so the migration itself is not seen as an edit.
                DateTime date;
                this.objectSource.Choose(OldDatePropertyName, out date);

                string examiner;
                this.objectSource.Choose(OldExaminerNamePropertyName, out examiner);
                // An empty examiner becomes null rather than an empty ShortText.
                ShortText examinerName = string.IsNullOrEmpty(examiner) ? null : new ShortText(examiner);

                ShortText instrumentNumber = CreateShortText(OldInstrumentSerialNumberPropertyName);
                ShortText instrumentDescription = CreateShortText(OldInstrumentDescriptionPropertyName);
                ShortText reliability = CreateShortText(OldReliabilityPropertyName);
                ShortText facilityName = CreateShortText(OldFacilityNamePropertyName);

                foreach (var test in session.Tests)
                    {
                    test.CreationDate = date;
                    test.ExaminerName = (string)examinerName;
                    test.InstrumentSerialNumber = instrumentNumber;
                    test.InstrumentDescription = instrumentDescription;
                    test.Reliability = (string)reliability;
                    test.FacilityName = (string)facilityName;
                    test.ResetIsChanged();
                    }
                // Migrated 1.0 sessions are always locked after conversion.
                session.Lock();
                }

            /// <summary>
            /// Used by the Version10ToVersion13 to quickly create a ShortText object.
            /// </summary>
            private ShortText CreateShortText(String name)
                {
                string s;
                this.objectSource.Choose(name, out s);
                return ShortText.CreateShortText(s);
                }
            }

        #region This whole class is here to allow us to implement ISession, which provides...
        /// <summary>
        /// Initializer.  Used with the copy constructor pattern.
        /// </summary>
        private class Initializer : ISession<Test>
            {
            /// <summary>
            /// Only CreationDate is settable; every other member stays at its default, so a new
            /// session starts empty and unlocked, and the collection methods throw because this
            /// object only supplies initial values.
            /// </summary>
            public Guid EntityId { get; private set; }
            public DateTime CreationDate { get; set; }
            public IEnumerable<ISessionInfo> SessionInfos { get; private set; }
            public IEnumerable<Test> Tests { get; private set; }
            public bool IsLocked { get; private set; }
            public IEnumerable<UserDefinedFieldData> UserDefinedFields { get; private set; }
            public void Lock() { this.IsLocked = true; }
            public bool Add(Test testToAdd) { throw new NotSupportedException(); }
            public void Add(IEnumerable<Test> testsToAdd) { throw new NotSupportedException(); }
            public bool Remove(Test test) { throw new NotSupportedException(); }
            public void Remove(IEnumerable<Test> testsToRemove) { throw new NotSupportedException(); }
            public T FindTest<T>(Predicate<T> predicate) where T : Test { throw new NotSupportedException(); }
            public List<T> FindTests<T>(Predicate<T> predicate) where T : Test { throw new NotSupportedException(); }
            public bool Add(ISessionInfo sessionInfoToAdd) { throw new NotSupportedException(); }
            public bool Remove(ISessionInfo sessionInfoToRemove) { throw new NotSupportedException(); }
            public T FindSessionInfo<T>(Predicate<T> predicate) where T : ISessionInfo { throw new NotSupportedException(); }
            }
        #endregion

        private class Version11ToVersion13 : DeserializerValueChooser<ISession<Test>>
            {
            public const string OldVersionValue = "1.1";

            public Version11ToVersion13(IObjectSource objectSource)
                : base(objectSource)
                {
                var version = SerializableUtil.ReadVersion(objectSource);
                // Unlike the 1.0 converter, a null version is not accepted here.
                if (version != OldVersionValue)
                    {
                    throw new ValbeLia.ObdeVo.Framework.FrameworkException(
                        SerializableUtil.NewerDataPhrase,
                        GenericDescriptionPhrase);
                    }
                }
            }

        private class Version12ToVersion13 : DeserializerValueChooser<ISession<Test>>
            {
            public const string OldVersionValue = "1.2";

            public Version12ToVersion13(IObjectSource objectSource)
                : base(objectSource)
                {
                var version = SerializableUtil.ReadVersion(objectSource);
                if (version != OldVersionValue)
                    {
                    throw new ValbeLia.ObdeVo.Framework.FrameworkException(
                        SerializableUtil.NewerDataPhrase,
                        GenericDescriptionPhrase);
                    }
                }
            }
        #endregion

        #region Public Instance Properties

        private PropertyFactory<Session> propertyFactory;

        private Property<DateTime> creationDateProperty;
        private Property<List<Test>> testsProperty;
        private Property<List<ISessionInfo>> sessionInfosProperty;
        private Property<bool> isLockedProperty;
        private Property<List<UserDefinedFieldData>> userDefinedFieldsProperty;

        /// <summary>
        /// Gets or sets user defined fields data.
        /// </summary>
        public IEnumerable<UserDefinedFieldData> UserDefinedFields
            {
            get
                {
                return this.userDefinedFieldsProperty.Value;
                }

            set
                {
                // The list object is kept and refilled, so the property keeps the same instance; a
                // null value throws from AddRange after the list has already been cleared.
                this.userDefinedFieldsProperty.Value.Clear();
                this.userDefinedFieldsProperty.Value.AddRange(value);
                }
            }

        /// <summary>
        /// Gets the session infos in this session.
        /// Should be readonly.
        /// </summary>
        public IEnumerable<ISessionInfo> SessionInfos
            {
            get
                {
                return this.sessionInfosProperty.Value;
                }
            }

        /// <summary>
        /// Gets the tests in this session.
        /// Should be readonly.
        /// </summary>
        public IEnumerable<Test> Tests
            {
            get
                {
                return this.testsProperty.Value;
                }
            }

        /// <summary>
        /// Gets or sets the date associated with this session.
        /// </summary>
        public DateTime CreationDate
            {
            get
                {
                return this.creationDateProperty.Value;
                }

            set
                {
                this.creationDateProperty.Value = value;
                }
            }

        /// <summary>
        /// Gets or sets the editable status of the session.
        /// </summary>
        public override bool IsEditable
            {
            get
                {
                // Merged and compare sessions are always read-only regardless of the lock or base
                // flag.
                return !this.isLockedProperty.Value && base.IsEditable && !this.IsMergedSession && !this.IsCompareSession;
                }

            set
                {
                // The setter is ignored while locked, merged or comparing; Unlock is the only way
                // back to editable.
                if (this.isLockedProperty.Value || this.IsMergedSession || this.IsCompareSession)
                    {
                    return;
                    }

                this.propertyFactory.SetAllPropertiesIsEditable(value);
                base.IsEditable = value;
                }
            }

        /// <summary>
        /// Used for session compare.
        /// </summary>
        public bool IsMergedSession { get; set; }

        /// <summary>
        /// Used for session compare.
        /// </summary>
        public bool IsCompareSession { get; set; }

        /// <summary>
        /// Gets the locked status of the session and all of the
        /// tests within it.
        /// </summary>
        public bool IsLocked
            {
            get
                {
                return this.isLockedProperty.Value;
                }
            }

        #region Event Members

        /// <summary>
        /// Action delegate called when Session object is updated outside of the Session class.
        /// (Not when a property value is updated...).
        /// </summary>
        public event Action SessionUpdateComplete;

        #endregion

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Sets the unique id of the session object.
        /// </summary>
        /// <param name="uniqueId">Unique entity identifier.</param>
        public void SetEntityId(Guid uniqueId)
            {
            this.entityId = uniqueId;
            }

        /// <summary>
        /// Once locked, nothing in the session can be changed.
        /// </summary>
        public void Lock()
            {
            // The lock flag is set before editability is turned off, since setting it afterwards
            // could be blocked by the property being read-only.
            this.isLockedProperty.Value = true;

            // to make it more clear to the user, make all of the session
            // properties read-only
            this.propertyFactory.SetAllPropertiesIsEditable(false);
            base.IsEditable = false;
            }

        /// <summary>
        /// Allows for sessions to be unlocked.
        /// </summary>
        public void Unlock()
            {
            if (!this.isLockedProperty.Value)
                {
                return;
                }

            // make all of the session properties editable again
            this.propertyFactory.SetAllPropertiesIsEditable(true);
            base.IsEditable = true;
            this.isLockedProperty.Value = false;
            }

        private void UpdateTestsProperty()
            {
            // The tests property is always replaced with a new sorted copy of the working list;
            // the working list itself stays in insertion order.
            var testsAsSequenceList = new SequenceList<Test>(this.tests);
            testsAsSequenceList.Sort(new TestComparer());

            this.testsProperty.Value = testsAsSequenceList;
            }

/// <summary>
/// Add a test to session.
/// </summary>
public virtual bool Add(Test testToAdd)
{

    return Add(testToAdd, false);
}

/// <summary>
/// Add a test to session.
/// </summary>
public virtual bool Add(Test testToAdd, bool allowSameKind)
{
    // A locked or otherwise read-only session silently rejects adds and returns false.
    if (testToAdd == null || !IsEditable)
    {
        return false;

    }

    // Duplicates are detected by reference, so an equal but separate copy of a test can still be
    // added.
    if (tests.Contains(testToAdd, new ReferenceComparer<Test>()))
    {
        return false;

    }

    if (!allowSameKind)
    {
        // Without allowSameKind, a new test replaces every existing test of the same kind.
        tests.RemoveAll(x => x.IsSameKind(testToAdd));

    }

    tests.Add(testToAdd);
    UpdateTestsProperty();

    SessionUpdateComplete?.Invoke();

    return true;
}

/// <summary>
/// Add a historical test to a session.
/// </summary>
/// <remarks>
/// Called on a session when it is being cloned and has historical tests.
/// </remarks>
public void AddHistoricalTest(Test testToAdd)
{

    tests.Add(testToAdd);
    // Historical tests bypass the IsEditable check; the tests property is opened just long enough
    // to store the new list, then left as editable as the session is.
    this.testsProperty.IsEditable = true;
    UpdateTestsProperty();
    this.testsProperty.IsEditable = this.IsEditable;

    SessionUpdateComplete?.Invoke();
}

/// <summary>
/// Add tests to a session without triggering the session complete event.
/// </summary>
/// <remarks>
/// Called on a session when it is being cloned and has historical tests.
/// </remarks>
public void AddHistoricalTests(IEnumerable<Test> testsToAdd)
{
    // No duplicate or same-kind filtering is done here, and unlike AddHistoricalTest no update
    // event is raised.
    foreach (Test t in testsToAdd)
        tests.Add(t);
    this.testsProperty.IsEditable = true;
    UpdateTestsProperty();
    this.testsProperty.IsEditable = this.IsEditable;
}
public void AddHistoricalSessionInfos(Session historicalSession)
{
    // Each info goes through Add, so same-kind infos in this session are replaced by the
    // historical ones.
    foreach (var sessionInfo in historicalSession.sessionInfos)
    {
        Add(sessionInfo);
    }
}

/// <summary>
/// Add test collection to session.
/// Assumes that all tests to be added are the the same kind...
/// </summary>
public virtual void Add(IEnumerable<Test> testsToAdd)
{
    Add(testsToAdd, false);
}

/// <summary>
/// Add test collection to session.
/// Assumes that all tests to be added are the the same kind...
/// </summary>
public void Add(IEnumerable<Test> testsToAdd, bool allowSameKind)
{
    // The sequence is enumerated once into a list so it can be checked and filtered without
    // reenumerating a lazy source.
    IList<Test> list = testsToAdd as IList<Test> ?? testsToAdd.ToList();

    if (!IsEditable || !list.Any())
    {
        return;

    }

    var reference = new ReferenceComparer<Test>();
    // Reference duplicates in the input and tests already present are skipped; same-kind
    // replacement runs per test, so two inputs of the same kind leave only the later one unless
    // allowSameKind is set.
    var distinct = list.Distinct(reference).ToList();

    if (!distinct.Any())
    {
        return;

    }

    foreach (var test in distinct.Except(tests, reference))
    {
        // Copied to a local so the RemoveAll lambda captures this iteration's test.
        var test1 = test;
        if (!allowSameKind)
        {
            tests.RemoveAll(x => x.IsSameKind(test1));

        }

        tests.Add(test);     
    }

    UpdateTestsProperty();

    SessionUpdateComplete?.Invoke();
}

/// <summary>
/// Remove a test from the current session.  The removal uses an
/// equals strategy, so the interface can send in a copied test, but if the
/// values are equal, the test will be removed.
/// </summary>
/// <param name="testToRemove">Test to remove.</param>
/// <returns>true if the test was removed, false otherwise.</returns>
public bool Remove(Test testToRemove)
{
    if (!IsEditable)
    {
        return false;

    }

    // Removal uses Equals, not reference, so a copy with equal values removes the stored test.
    var removed = testToRemove != null && tests.Remove(testToRemove);

    if (removed)
    {
        UpdateTestsProperty();

    }

    // The event fires even when nothing was removed, unlike Add, which returns before raising it.
    SessionUpdateComplete?.Invoke();

    return removed;
}

/// <summary>
/// Remove a list of tests from the current session.  The removal uses an
/// equals strategy, so the interface can send in a copied tests, but if the
/// values are equal, the test will be removed.
/// </summary>
public void Remove(IEnumerable<Test> testsToRemove)
{
    // The input is read once; an empty input or read-only session returns without raising the
    // event.
    var removeList = testsToRemove as Test[] ?? testsToRemove.ToArray();
    if (!removeList.Any()
        || !IsEditable)
    {
        return;

    }

    var removedTest = false; // Assume no tests removed.
    foreach (var test in removeList)
    {
        removedTest |= tests.Remove(test);
    }

    if (removedTest)
    {
        UpdateTestsProperty();

    }

    SessionUpdateComplete?.Invoke();
}

/// <summary>
/// Find a specific test registered with this session.
/// </summary>
/// <returns>The first test that matches the predicate.</returns>
public TType FindTest<TType>(Predicate<TType> predicate = null)
    where TType : Test
{
    // Searches the working list, which is in insertion order, not the sorted tests property.
    var typedTests = this.tests.OfType<TType>();

    if (predicate != null)
    {
        List<TType> list = new List<TType>(typedTests);
        return list.Find(predicate);
    }
    else
    {
        return typedTests.FirstOrDefault();
    }
}

/// <summary>
/// Find all tests of a given type that match the predicate.
/// </summary>
/// <returns>A list of tests that match the predicate.</returns>
public List<TType> FindTests<TType>(Predicate<TType> predicate = null)
    where TType : Test
{
    var results = new List<TType>(this.tests.OfType<TType>());

    if (predicate != null)
    {
        return results.FindAll(predicate);
    }
    else
    {
        return results;
    }
}

/// <summary>
/// Add a session info to session.
/// </summary>
public bool Add(ISessionInfo sessionInfoToAdd)
{
    // A locked or otherwise read-only session rejects adds, as Remove does; a same-kind info is
    // replaced by the new one.
    if (sessionInfoToAdd == null
        || !IsEditable
        || this.sessionInfos.Contains(sessionInfoToAdd, new ReferenceComparer<ISessionInfo>()))
    {
        return false;
    }

    this.sessionInfos.RemoveAll(x => x.IsSameKind(sessionInfoToAdd));
    this.sessionInfos.Add(sessionInfoToAdd);

    this.sessionInfosProperty.Value = new SequenceList<ISessionInfo>(this.sessionInfos);

    SessionUpdateComplete?.Invoke();

    return true;
}

/// <summary>
/// Remove a session info from the current session.  The removal uses an
/// equals strategy, so the interface can send in a copied sessionInfos, but if the
/// values are equal, the sessionInfos will be removed.
/// </summary>
/// <param name="sessionInfoToRemove">Session info to remove.</param>
/// <returns>true if the sessionInfo was removed, false otherwise.</returns>
public bool Remove(ISessionInfo sessionInfoToRemove)
{
    if (sessionInfoToRemove == null
        || !IsEditable
        || !this.sessionInfos.Remove(sessionInfoToRemove))
    {
        return false;
    }

    this.sessionInfosProperty.Value = new SequenceList<ISessionInfo>(this.sessionInfos);

    SessionUpdateComplete?.Invoke();

    return true;
}

/// <summary>
/// Find a specific session info registered with this session.
/// </summary>
/// <returns>The first session info that matches the predicate.</returns>
public TType FindSessionInfo<TType>(Predicate<TType> predicate = null)
    where TType : ISessionInfo
{
    var typedInfos = this.sessionInfos.OfType<TType>();

    if (predicate != null)
    {
        List<TType> list = new List<TType>(typedInfos);
        return list.Find(predicate);
    }
    else
    {
        return typedInfos.FirstOrDefault();
    }
}

/// <summary>
/// Convenient property name retrieval mechanism that is coupled tightly
/// to the property so that it is easy to do property background field
/// synchronization.
/// </summary>
/// <param name="propertyExpression"> Linq Expression that returns a value from a  <see cref="Session"/> object.</param>
/// <returns>The name of the property as a string.</returns>
private static string GetPropertyName(Expression<Func<Session, object>> propertyExpression)
    {
    return TypeUtil.GetPropertyName(propertyExpression);
    }

#region ITestBattery members

/// <summary>
/// Refreshes a collection of tests based on the current state of a test battery.
/// </summary>
public void Refresh(ITestBattery testBattery)
    {
    if (testBattery == null || !this.IsEditable)
        {
        return;
        }

    // The battery edits the working list in place; the property is rebuilt only when it reports a
    // change, but the event is always raised.
    if (testBattery.Refresh(this.tests))
        {
        this.UpdateTestsProperty();
        }

    SessionUpdateComplete?.Invoke();
    }

/// <summary>
/// For each test in the session of the given kind, do an action.
/// </summary>
/// <typeparam name="TType">The kind of test we wish to act upon.</typeparam>
/// <param name="action">The action we wish to take.</param>
public void ForEach<TType>(Action<TType> action) where TType : ITest
    {
    if (action == null)
        {
        return;
        }

    // Acts on a snapshot of the sorted property list so the action may change the session without
    // breaking enumeration.
    List<TType> listToActUpon = new List<TType>(this.testsProperty.Value.OfType<TType>());
    listToActUpon.ForEach(action);
    }
#endregion

/// <summary>
/// Creates a copy of this session.
/// </summary>
public virtual Session Clone()
    {
    return new Session(this);
    }

/// <summary>
/// Whether the session has changed.
/// </summary>
public override bool IsChanged()
    {
    // Compare sessions never report changes, so they are not offered for saving.
    return !this.IsCompareSession && this.propertyFactory.IsChanged();
    }

public override bool IsChanged(string propertyName)
    {
    return this.propertyFactory.IsChanged(propertyName);
    }

public override void ResetIsChanged()
    {
    this.propertyFactory.ResetIsChanged();
    }

/// <summary>
/// This class defines equals.  Equals is used to determine whether
/// two objects are equal, i.e., have the same state.
/// </summary>
/// <param name="obj">The object compared to the current object.</param>
/// <returns>true if <paramref name="obj" /> and this instance are the same type and represent the same value; otherwise, false.</returns>
public override bool Equals(object obj)
    {
    if (this == obj)
        {
        return true;
        }

    var other = obj as Session;

    // Equality compares property values through the factory; the hash code below is built from the
    // same parts so equal sessions hash alike.
    return other != null && base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
    }

/// <summary>
/// Returns the string representation of this object.
/// </summary>
/// <returns>The string representation of the object.</returns>
public override string ToString()
    {
    return string.Format("{0}: Id = {1}", typeof(Session).Name, this.EntityId);
    }

/// <summary>
/// Provides state snapshot for debugging.
/// </summary>
public string CreateStateSnapshot()
    {
    return StringUtil.CommaSeparate(
        base.ToString(),
        this.propertyFactory.ToString());
    }

/// <summary>
/// Used to create hashCodes for inserting this object into a hashsets, etc. for such
/// data structures to work correctly, the hash code must be equal for two object reference
/// that would be equal when using the Equals method.
/// </summary>
public override int GetHashCode()
    {
    return ObjectUtil.CalculateHashCode(
        base.GetHashCode(),
        this.propertyFactory.GetHashCode());
    }

/// <summary>
/// For version controlled streaming out to a binary object source.
/// </summary>
public override void Serialize(ISerializer serializer)
    {
    if (serializer == null)
        {
        return;

        }

    base.Serialize(serializer);
    this.propertyFactory.Serialize(serializer);

    // Name and version are written after the properties; readers rely on this version to choose a
    // converter.
    serializer.Name = Moniker;
    SerializableUtil.WriteVersion(serializer, VersionValue);
    }

/// <summary>
/// For version controlled streaming out to a binary object source.
/// </summary>
public void SerializeForOtoAccess(ISerializer serializer)
    {
    if (serializer == null)
        {
        return;
        }

    base.Serialize(serializer);

    //// creationDateProperty.
    this.creationDateProperty.Serialize(serializer);

    //// sessionInfosProperty.
    this.sessionInfosProperty.Serialize(serializer);

    //// isLockedProperty.
    this.isLockedProperty.Serialize(serializer);

    //// userDefinedFieldsProperty.
    this.userDefinedFieldsProperty.Serialize(serializer);

    serializer.Name = Moniker;
    SerializableUtil.WriteVersion(serializer, VersionValue);
    }

public override void Dispose()
    {
    base.Dispose();

    // Tests, infos and user fields are disposed here, so callers must not keep using objects taken
    // from a disposed session, including clones that share them by reference.
    this.propertyFactory.Dispose();

    this.tests.ForEach(test => { test.Dispose(); });
    this.tests.Clear();

    if (this.testsProperty.Value != null)
        {
        this.testsProperty.Value.Clear();
        }

    this.sessionInfos.ForEach(info => { info.Dispose(); });
    this.sessionInfos.Clear();

    if (this.sessionInfosProperty.Value != null)
        {
        this.sessionInfosProperty.Value.Clear();
        }

    if (this.userDefinedFieldsProperty.Value != null)
        {
        this.userDefinedFieldsProperty.Value.ForEach(item => { item.Dispose(); });
        this.userDefinedFieldsProperty.Value.Clear();
        }
    }
#endregion
}
}
