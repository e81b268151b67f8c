/*
 * Tests ImpSessionConverter, which decodes MeasurementBase64 data in a Session element into
 * readable Measurement points. The helpers build the element and pack doubles as bytes. The curve
 * type sets the point element and how many values make one point, and Etf3 points are rounded.
 * Reflex tests get one Measured node per cell of a stimulus-by-level grid taken from the settings.
 */
using System;
using System.Linq;
using System.Xml;
using Xunit;
using ZALNERO.Spirit.SpiritHardware.DeviceSync;

namespace Tests.SpiritHardware
{
    public class ImpSessionConverterTests
    {
        [Fact]
        public void WrapperPassesNullThrough()
        {
            Assert.Null(At235ImpConverterWrapper.Convert(null));
        }

        [Theory]
        [InlineData("Tympanometry", "XYZData", 2, "456")]
        [InlineData("Etf2", "XYData", 3, "56")]
        [InlineData("Etf3", "XYZData", 3, "56")]
        public void DecodesEachCurveType(string type, string point, int count, string lastPoint)
        {
            // The six values 1 to 6 make two triples for Tympanometry, so the last point reads
            // "456", and three pairs for Etf2 and Etf3, so it reads "56".
            var measured = (XmlElement)ImpSessionConverter.Convert(Session(type, Measured(1, 2, 3, 4, 5, 6))).SelectSingleNode("Data/RecordedData/Measured");
            var points = measured.SelectNodes("Measurement/" + point);

            Assert.Equal(count, points.Count);
            Assert.Equal(lastPoint, points[count - 1].InnerText);
            Assert.Null(measured["MeasurementBase64"]);
            // Only Etf3 gains an XYDataOrigin of "TestData".
            Assert.Equal(type == "Etf3" ? "TestData" : null, measured["XYDataOrigin"]?.InnerText);
        }

        [Fact]
        public void Etf3RoundsYAsItRoundsX()
        {
            var point = ImpSessionConverter.Convert(Session("Etf3", Measured(1.234567, 2.345678))).SelectSingleNode("Data/RecordedData/Measured/Measurement/XYZData");

            // 1.234567 and 2.345678, rounded to four decimals, give 1.2346 and 2.3457.
            Assert.Equal("1.2346", point["X"].InnerText);
            Assert.Equal("2.3457", point["Y"].InnerText);
        }

        [Theory]
        [InlineData("ReflexGrowth", "1000", "90", "0 0,0 1,0 2,1 0,1 1,1 2")]
        [InlineData("ReflexFixedIntensity", "1000", "90", "0 0,0 1")]
        [InlineData("ReflexDecay", "2000", "80", "0 0,1 0")]
        public void PlacesReflexesOnTheStimulusLevelGrid(string type, string stimulus, string level, string cells)
        {
            const string SubReflex = "<SubReflex><Stimulus>{0}</Stimulus><StartLevel>80</StartLevel><StopLevel>100</StopLevel></SubReflex>";
            // Two stimuli, 1000 and 2000, each running from 80 to 100 in steps of 10, give two
            // rows by three levels: 80, 90 and 100.
            var settings = "<Settings><ReflexGrowth><LevelIncrease>10</LevelIncrease></ReflexGrowth>" + string.Format(SubReflex, 1000) + string.Format(SubReflex, 2000) + "</Settings><Calculated/>";
            var measured = "<Measured><XYDataOrigin>TestData</XYDataOrigin><EarSide>Right</EarSide><Stimulus>" + stimulus + "</Stimulus><Level>" + level
                           + "</Level><Output>Ipsi</Output><ProbeToneFrequency>226</ProbeToneFrequency><MeasurementBase64>" + Base64(0.01, 0.5) + "</MeasurementBase64></Measured>";

            var test = ImpSessionConverter.Convert(Session(type, settings + measured)).SelectSingleNode("Data/RecordedData");
            var all = test.SelectNodes("Measured").Cast<XmlElement>().ToList();

            // Cells are listed row by row: ReflexGrowth fills all six, ReflexFixedIntensity one
            // row of two and ReflexDecay two rows of one.
            Assert.Equal(cells, string.Join(",", all.Select(m => m["Row"].InnerText + " " + m["Col"].InnerText)));
            Assert.Equal("100.5", test.SelectSingleNode("Measured/Measurement/XYData").InnerText);
            // One node per supplied measurement lacks ReflexDetected: one here, two in the next
            // test.
            Assert.Single(all, m => m["ReflexDetected"] == null);
        }

        [Fact]
        public void AnAlreadyDecodedReflexTakesItsCellOnTheGrid()
        {
            const string SubReflex = "<SubReflex><Stimulus>{0}</Stimulus><StartLevel>80</StartLevel><StopLevel>100</StopLevel></SubReflex>";
            const string Node = "<Measured><XYDataOrigin>TestData</XYDataOrigin><EarSide>Right</EarSide><Stimulus>1000</Stimulus><Level>{0}</Level><Output>Ipsi</Output><ProbeToneFrequency>226</ProbeToneFrequency>{1}</Measured>";
            var settings = "<Settings><ReflexGrowth><LevelIncrease>10</LevelIncrease></ReflexGrowth>" + string.Format(SubReflex, 1000) + string.Format(SubReflex, 2000) + "</Settings><Calculated/>";
            // The level 80 measurement is already decoded; the level 90 one is still encoded.
            var decoded = string.Format(Node, 80, "<Measurement><XYData>10</XYData></Measurement>");
            var encoded = string.Format(Node, 90, "<MeasurementBase64>" + Base64(0.01, 0.5) + "</MeasurementBase64>");

            var test = ImpSessionConverter.Convert(Session("ReflexGrowth", settings + decoded + encoded)).SelectSingleNode("Data/RecordedData");
            var all = test.SelectNodes("Measured").Cast<XmlElement>().ToList();

            // The decoded node takes its grid cell instead of adding a seventh, so the grid still
            // has six cells.
            Assert.Equal("0 0,0 1,0 2,1 0,1 1,1 2", string.Join(",", all.Select(m => m["Row"].InnerText + " " + m["Col"].InnerText)));
            Assert.Equal(2, all.Count(m => m["ReflexDetected"] == null));
        }

        /// <summary>
        /// Each double becomes its eight BitConverter bytes in machine byte order, concatenated
        /// before encoding, so two doubles give 16 bytes.
        /// </summary>
        private static string Base64(params double[] values) => Convert.ToBase64String(values.SelectMany(BitConverter.GetBytes).ToArray());

        private static string Measured(params double[] values) => "<Measured><MeasurementBase64>" + Base64(values) + "</MeasurementBase64></Measured>";

        /// <summary>
        /// Returns the root Session element with the TestType attribute and the given XML inside
        /// Data/RecordedData, the path the tests read back from.
        /// </summary>
        private static XmlElement Session(string testType, string recordedData)
        {
            var document = new XmlDocument();
            document.LoadXml("<Session TestType=\"" + testType + "\"><Data><RecordedData>" + recordedData + "</RecordedData></Data></Session>");
            return document.DocumentElement;
        }
    }
}
