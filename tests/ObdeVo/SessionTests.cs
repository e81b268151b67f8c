/*
 * Checks Session: saving to and loading from XML, upgrading the 1.0 format, refusing a newer
 * format, locking, cloning, and adding tests after historical ones. Reload writes a session into
 * an XmlObjectSerializer, reparses the element's text and builds a new Session from an
 * XmlObjectSource over it, so each check runs on serialized data.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Xml;
using Xunit;

namespace Tests.ObdeVo
{
    public class SessionTests
    {
        /// <summary>
        /// Assembly-qualified type name that Test child elements carry in ObjectType to say which
        /// class to create.
        /// </summary>
        private const string TestType = "ValbeLia.ObdeVo.Domain.ModelEntities.Test, ValbeLia.ObdeVo";

        private static Session Reload(Session session)
        {
            var serializer = new XmlObjectSerializer();
            session.Serialize(serializer);
            return new Session(new XmlObjectSource(XElement.Parse(serializer.Element.ToString())));
        }

        [Fact]
        public void SessionWithTestsAndInfosSurvivesSerializeAndLoad()
        {
            var session = new Session();
            session.Add(new Test { CreationDate = DateTime.Now, ExaminerName = "Ames", InstrumentSerialNumber = new ShortText("AS-17") });
            session.Add(new GeneralSessionInfo { Comments = "calm" });

            var loaded = Reload(session);

            // The reloaded session compares equal to the original.
            Assert.Equal(session, loaded);
            Assert.Equal("Ames", loaded.FindTest<Test>().ExaminerName);
            Assert.Equal("calm", loaded.FindSessionInfo<GeneralSessionInfo>().Comments);
            // Loading from a source leaves the session unchanged.
            Assert.False(loaded.IsChanged());
        }

        [Fact]
        public void Version10SessionMovesItsValuesOntoEachTestAndComesBackLocked()
        {
            // A 1.0 session keeps date, tester, instrument and reliability on the Session element;
            // loading must copy them onto both Test children.
            var xml = XElement.Parse(
                "<Session Version='1.0' Date='2001-02-03T04:05:06' Tester='Ames' InstrumentSerialNumber='AS-17'"
                + " InstrumentDescription='AudioStar Pro' Reliability='Good' CompanyLocationTester='North'>"
                + "<Test ObjectType='" + TestType + "'/><Test ObjectType='" + TestType + "'/></Session>");

            var session = new Session(new XmlObjectSource(xml));

            Assert.Equal(2, session.Tests.Count());
            foreach (var test in session.Tests)
            {
                // The Date attribute becomes each test's CreationDate, and CompanyLocationTester
                // becomes FacilityName.
                Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), test.CreationDate);
                Assert.Equal("Ames", test.ExaminerName);
                Assert.Equal(new ShortText("AS-17"), test.InstrumentSerialNumber);
                Assert.Equal(new ShortText("AudioStar Pro"), test.InstrumentDescription);
                Assert.Equal("Good", test.Reliability);
                Assert.Equal("North", test.FacilityName);
            }

            // A session upgraded from 1.0 is locked and not marked changed.
            Assert.True(session.IsLocked);
            Assert.False(session.IsChanged());
        }

        [Fact]
        public void NewerVersionIsRefused()
        {
            // Version 1.4 is expected to be newer than this reader accepts.
            var xml = XElement.Parse("<Session Version='1.4'><Tests/></Session>");

            Assert.Throws<FrameworkException>(() => new Session(new XmlObjectSource(xml)));
        }

        [Fact]
        public void LockedSessionRefusesEditsAndUnlockedOneReportsAChange()
        {
            var session = new Session();
            var created = session.CreationDate;
            session.Lock();

            // While locked, Add returns false and the CreationDate set is ignored without
            // throwing.
            Assert.False(session.Add(new Test()));
            Assert.False(session.Add(new GeneralSessionInfo()));
            session.CreationDate = created.AddDays(1);
            Assert.Empty(session.Tests);
            Assert.Null(session.FindSessionInfo<GeneralSessionInfo>());
            Assert.Equal(created, session.CreationDate);

            session.Unlock();
            // Cleared here so the IsChanged check below reflects the Add alone.
            session.ResetIsChanged();
            Assert.True(session.Add(new Test()));
            Assert.True(session.IsChanged());
        }

        [Fact]
        public void CloneIsIndependentOfItsSource()
        {
            var session = new Session();
            var test = new Test { ExaminerName = "Ames" };
            session.Add(test);

            var clone = session.Clone();
            // Removing the test, moving the date and replacing the user-defined fields on the
            // clone must leave the source untouched.
            clone.Remove(test);
            clone.CreationDate = session.CreationDate.AddDays(1);
            clone.UserDefinedFields = new[] { new UserDefinedFieldData() };

            Assert.Same(test, session.Tests.Single());
            Assert.NotEqual(clone.CreationDate, session.CreationDate);
            Assert.Empty(session.UserDefinedFields);
        }

        [Fact]
        public void TestsAddedAfterHistoricalOnesAreKept()
        {
            var session = new Session();
            session.AddHistoricalTest(new Test());
            // Adding with the second argument true after a historical test must still leave both
            // tests in the session.
            session.Add(new Test(), true);

            Assert.Equal(2, session.Tests.Count());
        }
    }
}
