/*
 * Runs Main against a scripted console to check its output lines, and checks that every Bitmap
 * resource in the generated Resources class loads.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using EarthBridge.Properties;
using Xunit;

namespace EarthBridge.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainWritesTheStateAfterEachLine()
        {
            // The real console streams are saved and put back in finally, so a failing Main cannot
            // leave later tests with a redirected console.
            TextReader objIn = Console.In;
            TextWriter objOut = Console.Out;
            StringWriter objWriter = new StringWriter();
            try
            {
                // The first line is not a sentence but still produces an output line, so three
                // input lines give three output lines.
                Console.SetIn(new StringReader("GPS receiver\r\n" + DeviceTests.Sentence("GPGSV,1,1,01,04,40,083,46") + DeviceTests.Sentence("GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,131226,003.1,W,A")));
                Console.SetOut(objWriter);
                Program.Main();
            }
            finally
            {
                Console.SetIn(objIn);
                Console.SetOut(objOut);
            }

            // TrimEnd removes the last newline, so Split returns exactly one entry per line
            // written.
            string[] strLines = objWriter.ToString().TrimEnd().Split('\n');
            Assert.Equal(3, strLines.Length);
            // The satellite from the GSV line is still listed on the next output line, before "
            // track=".
            Assert.Contains("sats=4/40/83/46 ", strLines[1]);
            Assert.StartsWith("2026-12-13 12:35:19.000 fix=True lat=N 48° 7.04' lon=E 11° 31.00' alt=0 speed=22.40kn/41.48km/h bearing=84.4 variation=3.1 W mode=A", strLines[2]);
            Assert.EndsWith("track=1", strLines[2].TrimEnd());
        }

        [Fact]
        public void EveryResourceIsABitmap()
        {
            int intBitmaps = 0;
            // The generated resource properties are static and non-public. Only properties of type
            // Bitmap are counted, and each must load as a Bitmap.
            foreach(PropertyInfo objProperty in typeof(Resources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if(objProperty.PropertyType == typeof(Bitmap))
                {
                    Assert.IsType<Bitmap>(objProperty.GetValue(null));
                    intBitmaps++;
                }
            }
            Assert.Equal(100, intBitmaps);
        }
    }
}
