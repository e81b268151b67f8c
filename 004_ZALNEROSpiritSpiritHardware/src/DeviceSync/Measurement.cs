/*
 * Turns Base64 blobs of packed doubles in recorded-test XML into scaled, rounded XYData or XYZData
 * children of a Measurement element. It changes the input in place and returns the same element.
 * DecryptMeasuremnt decodes each Measured node under Data/RecordedData on its own.
 * DecryptReflexMeasuremnt first builds a grid of expected (stimulus, level) cells from each test's
 * Settings. It then walks the Measured nodes in document order against that grid with a row-major
 * cursor, tagging each node with Row and Col and inserting placeholder Measured nodes for cells
 * that have no recording. The two ReadLine overloads and AddDummyMeasurement are the helpers both
 * passes share.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using ZALNERO.Common.XmlTools;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class Measurement
    {
        /// <summary>
        /// Appends one XYZData child, multiplying each coordinate by its scale and rounding to four
        /// decimals before XmlConvert formats it in invariant culture; a point (1.23456, 2, 3) with
        /// unit scales is written as "1.2346", "2" and "3". When omitZ is set, no Z child is
        /// written at all.
        /// </summary>
        private void ReadLine(XmlElement measured, XyzPoint tymPoint, double xScale, double yScale, double zScale,
            bool omitZ)
        {
            var xydata = measured.AddElement("XYZData");
            xydata.WriteValue("X", XmlConvert.ToString(Math.Round(tymPoint.X*xScale, 4)));
            xydata.WriteValue("Y", XmlConvert.ToString(Math.Round(tymPoint.Y*yScale, 4)));
            if (!omitZ)
            {
                xydata.WriteValue("Z", XmlConvert.ToString(Math.Round(tymPoint.Z*zScale, 4)));
            }
        }

        /// <summary>
        /// Two-coordinate form of the overload above. It writes an XYData element with X and Y
        /// only, using the same scaling and four-decimal rounding.
        /// </summary>
        private void ReadLine(XmlElement measured, XyPont reflexPoint, double xScale, double yScale)
        {
            var xyData = measured.AddElement("XYData");
            xyData.WriteValue("X", XmlConvert.ToString(Math.Round(reflexPoint.X*xScale, 4)));
            xyData.WriteValue("Y", XmlConvert.ToString(Math.Round(reflexPoint.Y*yScale, 4)));
        }

        /// <summary>
        /// A Measured node that already has a Measurement child is left as it is. Otherwise the
        /// MeasurementBase64 text is read as consecutive little-endian doubles in X, Y[, Z] order:
        /// 24 bytes per point for three-point data, 16 when omitZ or isThreePoint is false. A blob
        /// whose length is not a multiple of the point size ends in an EndOfStreamException from
        /// ReadDouble partway through.
        /// </summary>
        internal XmlElement DecryptMeasuremnt(ImpSessionConverter.TestType testType, XmlElement input, bool isThreePoint,
            double xScale = 1, double yScale = 1, double zScale = 1, bool omitZ = false)
        {
            foreach (XmlElement test in XmlHelper.SelectNodes(input, "Data/RecordedData"))
            {
                foreach (XmlElement measured in XmlHelper.SelectNodes(test, "Measured"))
                {
                    var measurement = XmlHelper.SelectSingleNode(measured, "Measurement");
                    // The Etf3 origin stamp is written before the decode check, so it also lands
                    // on nodes whose Measurement was already decoded.
                    if (testType == ImpSessionConverter.TestType.Etf3)
                        measured.WriteValue("XYDataOrigin", "TestData");
                    if (measurement == null)
                    {
                        var measurementNode = XmlHelper.SelectSingleNode(measured, "MeasurementBase64");
                        if (measurementNode != null)
                        {
                            var measurementElement = measured.AutoGetElement("Measurement");

                            using (var stream = new MemoryStream(Convert.FromBase64String(measurementNode.InnerText)))
                            {
                                var measurementConverter = new Measurement();

                                using (var reader = new BinaryReader(stream))
                                {
                                    // Each pass consumes exactly one point and appends one XYData
                                    // or XYZData child, so the children come out in the blob's
                                    // order.
                                    while (stream.Position < stream.Length)
                                    {
                                        if (isThreePoint)
                                        {
                                            XyzPoint temp;
                                            temp.X = reader.ReadDouble();
                                            temp.Y = reader.ReadDouble();
                                            // With omitZ only two doubles are read per point. The
                                            // zero placeholder is never written, because ReadLine
                                            // skips Z in that case.
                                            temp.Z = omitZ ? 0 : reader.ReadDouble();
                                            measurementConverter.ReadLine(measurementElement, temp, xScale, yScale,
                                                zScale, omitZ);
                                        }
                                        else
                                        {
                                            XyPont temp;
                                            temp.X = reader.ReadDouble();
                                            temp.Y = reader.ReadDouble();
                                            measurementConverter.ReadLine(measurementElement, temp, xScale, yScale);
                                        }
                                    }
                                }
                            }
                        }
                        measurementNode.Remove();
                    }
                }
            }
            return input;
        }

        /// <summary>
        /// Grid rows are the SubReflex elements found at any depth under Settings. Their Stimulus
        /// and level texts are later matched as plain strings against each Measured node's Stimulus
        /// and Level, so "070" would not match "70".
        /// </summary>
        internal XmlElement DecryptReflexMeasuremnt(ImpSessionConverter.TestType testType, XmlElement input,
            double xScale = 1, double yScale = 1)
        {
            foreach (XmlElement test in XmlHelper.SelectNodes(input, "Data/RecordedData"))
            {
                // Test types other than the four reflex types keep this empty grid and a column
                // count of zero.
                var reflexMatrix = new Tuple<string, string>[0, 0];
                var reflexCount = 0;
                var reflexMeasurementCount = 0;

                var reflexSettingsNode = XmlHelper.SelectSingleNode(test, "Settings");
                var subReflexNode = reflexSettingsNode.GetElementsByTagName("SubReflex");

                reflexCount = subReflexNode.Count;

                // For growth and fixed-intensity tests, every row shares one level sequence. It
                // runs from the lowest SubReflex StartLevel to the highest SubReflex StopLevel, in
                // steps of the LevelIncrease found under ReflexGrowth.
                if (testType == ImpSessionConverter.TestType.ReflexGrowth ||
                    testType == ImpSessionConverter.TestType.ReflexFixedIntensity)
                {
                    // Several inputs break this block: a non-numeric level, a missing
                    // LevelIncrease or Calculated element, a zero step (DivideByZeroException) or
                    // no SubReflex levels (Min on an empty sequence). Any of these makes the whole
                    // method return at once, so this test and the later tests stay undecoded while
                    // earlier tests keep their changes.
                    try
                    {
                        var minIntensity =
                            reflexSettingsNode.GetElementsByTagName("StartLevel")
                                .Cast<XmlElement>()
                                .Where(n => n.ParentNode?.Name == "SubReflex")
                                .Select(y => y.InnerText)
                                .Min(int.Parse);
                        var maxIntensity =
                            reflexSettingsNode.GetElementsByTagName("StopLevel")
                                .Cast<XmlElement>()
                                .Where(n => n.ParentNode?.Name == "SubReflex")
                                .Select(y => y.InnerText)
                                .Max(int.Parse);
                        var step =
                            int.Parse(
                                reflexSettingsNode.GetElementsByTagName("LevelIncrease")
                                    .Cast<XmlElement>()
                                    .FirstOrDefault(n => n.ParentNode?.Name == "ReflexGrowth").InnerText);

                        // Integer division drops any remainder. With min 70, max 102 and step 5,
                        // the count is 32/5 + 1 = 7, giving columns 70, 75 and so on up to 100.
                        reflexMeasurementCount = Math.Abs((maxIntensity - minIntensity)/step + 1);
                        reflexMatrix = new Tuple<string, string>[reflexCount, reflexMeasurementCount];

                        var calculated = XmlHelper.SelectSingleNode(test, "Calculated");

                        // The grid's size is recorded in the test's Calculated element so that
                        // readers of the XML can lay out Row and Col.
                        calculated.WriteValue("NumberOfRows", reflexCount);
                        calculated.WriteValue("NumberOfColumns", reflexMeasurementCount);

                        for (var i = 0; i < reflexCount; i++)
                        {
                            var stimul =
                                subReflexNode[i].Cast<XmlElement>()
                                    .FirstOrDefault(n => n.Name == "Stimulus")
                                    ?.InnerText;
                            // Starting one step below the minimum lets the first += land on
                            // minIntensity. Each row repeats the same levels and differs only in
                            // its stimulus.
                            var startIntensity = minIntensity - step;

                            for (var j = 0; j < reflexMeasurementCount; j++)
                            {
                                startIntensity += step;
                                reflexMatrix[i, j] = new Tuple<string, string>(stimul, startIntensity.ToString());
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return input;
                    }
                }
                else if (testType == ImpSessionConverter.TestType.ReflexLatency ||
                         testType == ImpSessionConverter.TestType.ReflexDecay)
                {
                    // Latency and decay tests have one cell per SubReflex. That cell's level is
                    // the SubReflex's own StartLevel text, or null if it has none.
                    reflexMeasurementCount = 1;
                    reflexMatrix = new Tuple<string, string>[reflexCount, reflexMeasurementCount];

                    for (var i = 0; i < reflexCount; i++)
                    {
                        var stimul =
                            subReflexNode[i].Cast<XmlElement>()
                                .FirstOrDefault(n => n.Name == "Stimulus")
                                ?.InnerText;
                        for (var j = 0; j < reflexMeasurementCount; j++)
                        {
                            var intensity =
                                subReflexNode[i].Cast<XmlElement>()
                                    .FirstOrDefault(n => n.Name == "StartLevel")
                                    ?.InnerText;
                            reflexMatrix[i, j] = new Tuple<string, string>(stimul, intensity);
                        }
                    }
                }

                // The cursor (row, col) only moves forward, in row-major order, and it never goes
                // back to a cell it has passed.
                var measuredNodeList = XmlHelper.SelectNodes(test, "Measured");
                var row = 0;
                var col = 0;

                foreach (XmlElement measured in measuredNodeList)
                {
                    var stimul = XmlHelper.SelectSingleNode(measured, "Stimulus").InnerText;
                    var intensity = XmlHelper.SelectSingleNode(measured, "Level").InnerText;

                    // Cells before the one that matches this node get placeholders inserted ahead
                    // of it. For example, with row 0 holding levels 70, 75 and 80 and the cursor
                    // at (0,0), a node with level 80 first gets placeholders for 70 and 75 and is
                    // then tagged Row 0, Col 2. If no later cell matches, placeholders fill the
                    // rest of the grid and the loop stops once the cursor passes the last row.
                    while (reflexMatrix[row, col].Item1 != stimul || reflexMatrix[row, col].Item2 != intensity)
                    {
                        AddDummyMeasurement(test, measured, row, col, reflexMatrix, false);
                        col++;
                        if (col >= reflexMeasurementCount)
                        {
                            row++;
                            col = 0;

                            if (row == reflexCount)
                                break;
                        }
                    }

                    measured.WriteValue("Row", row);
                    measured.WriteValue("Col", col);

                    // Only a node without a Measurement is decoded here; the cursor advances past
                    // every node.
                    if (XmlHelper.SelectSingleNode(measured, "Measurement") == null)
                    {
                        var measurementNode = XmlHelper.SelectSingleNode(measured, "MeasurementBase64");
                        if (measurementNode != null)
                        {
                            var measurementElement = measured.AutoGetElement("Measurement");

                            using (var stream = new MemoryStream(Convert.FromBase64String(measurementNode.InnerText)))
                            {
                                var measurementConverter = new Measurement();

                                using (var reader = new BinaryReader(stream))
                                {
                                    while (stream.Position < stream.Length)
                                    {
                                        XyPont temp;
                                        temp.X = reader.ReadDouble();
                                        temp.Y = reader.ReadDouble();
                                        measurementConverter.ReadLine(measurementElement, temp, xScale, yScale);
                                    }
                                }
                            }
                        }
                        measurementNode.Remove();
                    }

                    // The cursor moves past the matched cell. Once it passes the last row, the
                    // break leaves any remaining Measured nodes untagged and undecoded.
                    col++;
                    if (col >= reflexMeasurementCount)
                    {
                        row++;
                        col = 0;

                        if (row == reflexCount)
                            break;
                    }
                }

                // Only growth tests pad the cells left after the last processed node; latency and
                // decay tests leave them empty.
                if (testType == ImpSessionConverter.TestType.ReflexGrowth)
                {
                    //copy last
                    for (var i = row; i < reflexCount; i++)
                    {
                        // The row of the last measurement goes on from col, the later rows from zero.
                        for (var j = i == row ? col : 0; j < reflexMeasurementCount; j++)
                        {
                            // Re-selecting the last Measured each time chains each new placeholder
                            // after the one added before it, so the padded cells stay in grid
                            // order.
                            var last = XmlHelper.SelectNodes(test, "Measured").Cast<XmlElement>().LastOrDefault();
                            AddDummyMeasurement(test, last, i, j, reflexMatrix, true);
                        }
                    }
                }
            }

            return input;
        }

        /// <summary>
        /// Builds a Measured element in a scratch document and copies XYDataOrigin, EarSide, Output
        /// and ProbeToneFrequency from the neighbouring real node, which must have all four. Level
        /// and Stimulus come from the grid cell, with fixed values for the other fields and no
        /// Measurement data. ImportNode is needed because InsertBefore and InsertAfter reject a
        /// node owned by another document.
        /// </summary>
        private void AddDummyMeasurement(XmlElement recordedData, XmlElement measured, int row, int col,
            Tuple<string, string>[,] reflexMatrix, bool isAfter)
        {
            var dummymeasured =
                XmlHelper.CreateDocument("temp").DocumentElement.AutoGetElement("Measured");
            dummymeasured.WriteValue("XYDataOrigin", XmlHelper.SelectSingleNode(measured, "XYDataOrigin").InnerText);
            dummymeasured.WriteValue("EarSide", XmlHelper.SelectSingleNode(measured, "EarSide").InnerText);
            dummymeasured.WriteValue("Row", row);
            dummymeasured.WriteValue("Col", col);
            dummymeasured.WriteValue("Level", reflexMatrix[row, col].Item2);
            dummymeasured.WriteValue("Pressure", 0);
            dummymeasured.WriteValue("Stimulus", reflexMatrix[row, col].Item1);
            dummymeasured.WriteValue("Output", XmlHelper.SelectSingleNode(measured, "Output").InnerText);
            dummymeasured.WriteValue("MeanOfArea", -1);
            dummymeasured.WriteValue("DeviationReflexCurve", 0);
            dummymeasured.WriteValue("ProbeToneFrequency",
                XmlHelper.SelectSingleNode(measured, "ProbeToneFrequency").InnerText);
            dummymeasured.WriteValue("ReflexDetected", "false");

            // Catching up to a recorded node inserts before it. Padding the tail of a growth grid
            // inserts after the last node.
            if (isAfter)
                recordedData?.InsertAfter(recordedData.OwnerDocument?.ImportNode(dummymeasured, true), measured);
            else
                recordedData?.InsertBefore(recordedData.OwnerDocument?.ImportNode(dummymeasured, true), measured);
        }
    }

    /// <summary>
    /// One decoded two-value point, filled in the blob's X then Y order.
    /// </summary>
    internal struct XyPont
    {
        public double X;
        public double Y;
    }

    /// <summary>
    /// One decoded three-value point, filled in X, Y, Z order.
    /// </summary>
    public struct XyzPoint
    {
        public double X;
        public double Y;
        public double Z;
    }
}
