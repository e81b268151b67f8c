/*
 * Describes a session as an entity with a creation date that owns tests of type TTest, session
 * infos and user-defined field data, and that can be locked; callers add, remove and search tests
 * and infos through it.
 */
using System;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Domain.ModelEntities;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// A set of tests along with information about the subject, facility, and so on.
    /// </summary>
    public interface ISession<TTest> where TTest : ITest
    {
        Guid EntityId { get; }

        DateTime CreationDate { get; }

        IEnumerable<ISessionInfo> SessionInfos { get; }

        IEnumerable<TTest> Tests { get; }

        bool IsLocked { get; }

        IEnumerable<UserDefinedFieldData> UserDefinedFields { get; }

        void Lock();

        bool Add(TTest testToAdd);

        void Add(IEnumerable<TTest> testsToAdd);

        bool Remove(TTest testToRemove);

        void Remove(IEnumerable<TTest> testsToRemove);

        /// <summary>
        /// The predicate is typed to T, so it can use T's members without a cast, and the search is
        /// limited to that subtype of TTest.
        /// </summary>
        T FindTest<T>(Predicate<T> predicate) where T : TTest;

        List<T> FindTests<T>(Predicate<T> predicate) where T : TTest;

        bool Add(ISessionInfo sessionInfoToAdd);

        bool Remove(ISessionInfo sessionInfoToRemove);

        T FindSessionInfo<T>(Predicate<T> predicate) where T : ISessionInfo;
    }
}
