/*
 * Checks how Device turns framed RMC, GGA, GSA and GSV sentences into position, time, speed, fix
 * quality, satellite slots and a track. Each test frames bodies with Sentence and feeds them in
 * order to one Device, so later asserts see the state left by earlier updates. Other tests cover
 * how Update buffers and rejects text, and how Reset and the slot count behave.
 */
using System;
using GpsNmea;
using Xunit;

namespace EarthBridge.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// Latitude and longitude use the ddmm.mmm form: 4807.038 N is 48 + 7.038/60 = 48.1173, and
        /// 01131.000 E is 11 + 31/60 ≈ 11.516667.
        /// </summary>
        private const string RmcNorthEast = "GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,131226,003.1,W,A";
        private const string GgaAltitude = "GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,";

        /// <summary>
        /// Frames a sentence body as a receiver sends it: '$', the body, '*', its checksum and CrLf.
        /// </summary>
        internal static string Sentence(string strBody)
        {
            // The checksum is the XOR of every character between '$' and '*', written as two
            // uppercase hex digits.
            int intChecksum = 0;
            foreach(char chrBody in strBody)
            {
                intChecksum ^= chrBody;
            }
            return "$" + strBody + "*" + intChecksum.ToString("X2") + "\r\n";
        }

        /// <summary>
        /// Feeds every body to one new Device in the order given, so its state builds up across
        /// sentences.
        /// </summary>
        private static Device Updated(params string[] strBodies)
        {
            Device devGps = new Device();
            foreach(string strBody in strBodies)
            {
                devGps.Update(Sentence(strBody));
            }
            return devGps;
        }

        [Fact]
        public void RmcGivesPositionTimeFixSpeedBearingVariationAndMode()
        {
            Device devGps = Updated(RmcNorthEast);

            Assert.Equal(48.1173, devGps.Latitude, 4);
            Assert.Equal(11.516667, devGps.SignedLongitude, 6);
            // The text form shows the minutes rounded to two places, so 7.038 becomes 7.04.
            Assert.Equal("N 48° 7.04'", devGps.TextLatitude);
            Assert.Equal(new DateTime(2026, 12, 13, 12, 35, 19, DateTimeKind.Utc), devGps.SatelliteDateTime);
            Assert.True(devGps.GotFix);
            Assert.Equal(22.4, devGps.Speed.InKnots, 6);
            Assert.Equal(84.4, devGps.Bearing, 6);
            Assert.Equal(3.1, devGps.Variation, 6);
            Assert.Equal(Direction.West, devGps.VariationHemisphere);
            Assert.Equal(Mode.Autonomous, devGps.Mode);
        }

        [Fact]
        public void RmcRules()
        {
            // South and west make the signed values negative: 3351.000 S gives -(33 + 51/60) =
            // -33.85, and 15112.600 W gives -(151 + 12.6/60) = -151.21.
            Device devGps = Updated("GPRMC,235959,A,3351.000,S,15112.600,W,,,,,");
            Assert.Equal(-33.85, devGps.SignedLatitude, 6);
            Assert.Equal(-151.21, devGps.SignedLongitude, 6);
            Assert.Equal("S 33° 51.00'", devGps.TextLatitude);
            Assert.Equal("W 151° 12.60'", devGps.TextLongitude);

            // A 'V' status clears GotFix but keeps the last position. With no date field, the date
            // comes from the current UTC day. Mode N gives NotValid.
            devGps.Update(Sentence("GPRMC,081500,V,,,,,,,,,,N"));
            Assert.False(devGps.GotFix);
            Assert.Equal(-33.85, devGps.SignedLatitude, 6);
            Assert.Equal(new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 8, 15, 0, DateTimeKind.Utc), devGps.SatelliteDateTime);
            Assert.Equal(Mode.NotValid, devGps.Mode);

            devGps.Update(Sentence(RmcNorthEast));
            // 22.4 knots × 1.852 gives 41.4848 km/h, and about 1.15078 mph per knot gives
            // 25.777445 mph.
            Assert.Equal(41.4848, devGps.Speed.InKPH, 4);
            Assert.Equal(25.777445, devGps.Speed.InMPH, 6);

            // Fractional seconds become milliseconds: .5 gives 500, .25 gives 250 and .1234 gives
            // 123.
            devGps.Update(Sentence("GPRMC,123519.5,A,,,,,,,131226,,"));
            Assert.Equal(500, devGps.SatelliteDateTime.Millisecond);
            devGps.Update(Sentence("GPRMC,123520.25,A,,,,,,,,,"));
            Assert.Equal(250, devGps.SatelliteDateTime.Millisecond);
            devGps.Update(Sentence("GPRMC,123521.1234,A,,,,,,,131226,,"));
            Assert.Equal(123, devGps.SatelliteDateTime.Millisecond);
        }

        [Fact]
        public void GgaGivesAltitude()
        {
            Assert.Equal(545.4, Updated(GgaAltitude).Altitude, 6);
        }

        [Fact]
        public void GsaGivesFixModeFixTypeAndPdop()
        {
            // The fields are fix mode M, fix type 2 (shown as "2D Fix"), two satellite IDs and
            // then PDOP 4.2, which is labelled Good.
            Device devGps = Updated("GPGSA,M,2,04,05,,,,,,,,,,,4.2,3.1,2.8");

            Assert.Equal("M", devGps.FixMode);
            Assert.Equal(2, devGps.FixType);
            Assert.Equal("2D Fix", devGps.FixTypeString);
            Assert.Equal(4.2, devGps.PDOP, 6);
            Assert.Equal("Good", devGps.PDOPString);
        }

        /// <summary>
        /// Each PDOP value pins one label: 50.0 is still Awful and 50.1 gives None. An empty fix
        /// type reads as No Data.
        /// </summary>
        [Theory]
        [InlineData("1", "1.0", "No Fix", "Perfect")]
        [InlineData("3", "1.5", "3D Fix", "Excellent")]
        [InlineData("", "3.0", "No Data", "Very Good")]
        [InlineData("", "7.5", "No Data", "Okay")]
        [InlineData("", "10.0", "No Data", "Fair")]
        [InlineData("", "15.0", "No Data", "Poor")]
        [InlineData("", "50.0", "No Data", "Awful")]
        [InlineData("", "50.1", "No Data", "None")]
        public void GsaFixTypeAndPdopStrings(string strFixType, string strPdop, string strFixTypeString, string strPdopString)
        {
            // After the fix type come twelve empty satellite fields, so the PDOP lands in the
            // field the device reads for it.
            Device devGps = Updated("GPGSA,A," + strFixType + ",,,,,,,,,,,,," + strPdop + ",,");

            Assert.Equal(strFixTypeString, devGps.FixTypeString);
            Assert.Equal(strPdopString, devGps.PDOPString);
        }

        [Fact]
        public void GsvFillsSlotsAcrossMessages()
        {
            // Each GSV message carries up to four ID/elevation/azimuth/signal groups, and a group
            // goes to slot (message − 1) × 4 + position. So 24, first in message 2, lands in slot
            // 4, and 17, second in message 3, lands in slot 9. Slot 10 is never filled.
            Device devGps = Updated("GPGSV,3,1,10,04,40,083,46,05,17,308,41,09,07,344,39,12,22,228,45", "GPGSV,3,2,10,24,33,052,44,25,61,190,48,29,09,112,35,31,14,275,38", "GPGSV,3,3,10,02,05,020,30,17,52,140,40");

            Assert.Equal(4, devGps.Satellites[0].ID);
            Assert.Equal(40, devGps.Satellites[0].Elevation);
            Assert.Equal(83, devGps.Satellites[0].Azimuth);
            Assert.Equal(46, devGps.Satellites[0].Signal);
            Assert.True(devGps.Satellites[0].Tracking);
            Assert.Equal(24, devGps.Satellites[4].ID);
            Assert.Equal(17, devGps.Satellites[9].ID);
            Assert.False(devGps.Satellites[10].Tracking);
        }

        [Fact]
        public void GsvSlotIsClearedByAnEmptyFieldAndBlankedWhenUnseen()
        {
            Device devGps = Updated("GPGSV,1,1,02,04,40,083,46,05,17,308,41");
            // An empty elevation clears that slot, so Tracking turns false and ID goes to 0, while
            // the other slot keeps tracking.
            devGps.Update(Sentence("GPGSV,1,1,02,04,,083,46,05,17,308,41"));
            Assert.False(devGps.Satellites[0].Tracking);
            Assert.Equal(0, devGps.Satellites[0].ID);
            Assert.True(devGps.Satellites[1].Tracking);

            // Ageing LastSeen by 31 seconds and updating with empty text stops tracking, so
            // staleness is checked on every Update even when no sentence arrives.
            devGps.Satellites[1].LastSeen = DateTime.Now.AddSeconds(-31);
            devGps.Update("");
            Assert.False(devGps.Satellites[1].Tracking);
        }

        [Fact]
        public void UpdateFramesSentences()
        {
            Device devGps = new Device();
            string strGga = Sentence(GgaAltitude);

            // The first 20 characters are held in Buffer and not parsed until the rest of the
            // sentence arrives.
            devGps.Update(strGga.Substring(0, 20));
            Assert.Equal(0.0, devGps.Altitude);
            devGps.Update(strGga.Substring(20));
            Assert.Equal(545.4, devGps.Altitude, 6);

            devGps = new Device();
            // Leading text with no '$' is dropped, and the complete RMC after it is still applied.
            devGps.Update("545.4,M,46.9,M,,*47\r\n" + Sentence(RmcNorthEast));
            Assert.True(devGps.GotFix);

            devGps = new Device();
            // A wrong checksum, a cut RMC run into a full GGA, and a GGA padded with extra empty
            // fields but a matching checksum all leave Altitude at 0.
            devGps.Update(strGga.Substring(0, strGga.Length - 4) + "00\r\n");
            devGps.Update("$GPRMC,1235" + strGga);
            devGps.Update(Sentence(GgaAltitude + ",,,,,,,,,,,,,,,,,,,,,,,,"));
            Assert.Equal(0.0, devGps.Altitude);
        }

        [Fact]
        public void TrackRecordsChangesOnlyWithinItsLimit()
        {
            // The repeated RMC adds only one point, and the GGA altitude adds a second; each point
            // is {longitude, latitude, altitude}.
            Device devGps = Updated(RmcNorthEast, RmcNorthEast, GgaAltitude);
            Assert.Equal(2, devGps.Track.Count);
            Assert.Equal(new double[] { devGps.SignedLongitude, devGps.SignedLatitude, 545.4 }, (double[])devGps.Track[1]);

            // With a limit of 1, only the newest point is kept, and it holds the latitude just
            // parsed.
            devGps.TrackLimit = 1;
            devGps.Update(Sentence("GPRMC,123520,A,4807.045,N,01131.012,E,,,,,"));
            Assert.Single(devGps.Track);
            Assert.Equal(devGps.SignedLatitude, ((double[])devGps.Track[0])[1]);

            devGps.Reset();
            devGps.TrackLimit = 0;
            devGps.Update(Sentence(RmcNorthEast));
            Assert.Empty(devGps.Track);
        }

        [Fact]
        public void ResetClearsTheStateAndRefillsTheSlots()
        {
            Device devGps = Updated(RmcNorthEast, GgaAltitude, "GPGSA,A,3,,,,,,,,,,,,,2.5,,", "GPGSV,1,1,01,04,40,083,46");
            // The unfinished sentence leaves text in Buffer, which lets the test show that Reset
            // empties it.
            devGps.Update("$GPGGA,1");

            devGps.Reset();

            Assert.Equal("", devGps.Buffer);
            Assert.Equal(0.0, devGps.Latitude);
            Assert.False(devGps.GotFix);
            Assert.Equal(0.0, devGps.Altitude);
            Assert.Equal("No Data", devGps.FixTypeString);
            Assert.Equal("None", devGps.PDOPString);
            // A default Device has 12 slots. Device(16) has 16, so message 4 of 4 puts its first
            // satellite at slot (4 − 1) × 4 = 12.
            Assert.Equal(12, devGps.Satellites.Count);
            Assert.False(devGps.Satellites[0].Tracking);
            Assert.Empty(devGps.Track);

            devGps = new Device(16);
            devGps.Update(Sentence("GPGSV,4,4,16,04,40,083,46"));
            Assert.Equal(16, devGps.Satellites.Count);
            Assert.Equal(4, devGps.Satellites[12].ID);
        }
    }
}
