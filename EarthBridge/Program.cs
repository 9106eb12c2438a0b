/*
 * Turns NMEA text arriving on standard input into a line-by-line log of a GPS device's position,
 * fix, speed and tracked satellites, written to standard output.
 */
using System;
using System.Globalization;
using GpsNmea;

namespace EarthBridge
{
    internal static class Program
    {
        /// <summary>
        /// Reads the receiver's NMEA text from standard input a line at a time, hands each line to
        /// the device and writes one line of the device's state after it.
        /// </summary>
        internal static void Main()
        {
            Device devReceiver = new Device();
            string strLine;

            while((strLine = Console.ReadLine()) != null)
            {
                // ReadLine removes the line ending, so the CrLf is put back; this matches how
                // DeviceTests.Sentence frames a sentence for the device.
                devReceiver.Update(strLine + "\r\n");

                // Only satellites still being tracked are listed, each as
                // ID/elevation/azimuth/signal after a space; Trim drops the leading space, and the
                // field stays empty when none are tracked.
                string strSatellites = "";
                foreach(Satellite satTracked in devReceiver.Satellites)
                {
                    if(satTracked.Tracking == true)
                    {
                        strSatellites += " " + satTracked.ID + "/" + satTracked.Elevation + "/" + satTracked.Azimuth + "/" + satTracked.Signal;
                    }
                }

                // InvariantCulture keeps the decimal point and date pattern the same on every
                // machine. A line is written for every input line, including lines that are not
                // sentences.
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} fix={1} lat={2} lon={3} alt={4} speed={5:F2}kn/{6:F2}km/h bearing={7} variation={8} {9} mode={10} fixmode={11} fixtype={12} pdop={13} sats={14} track={15}",
                    devReceiver.SatelliteDateTime, devReceiver.GotFix, devReceiver.TextLatitude, devReceiver.TextLongitude, devReceiver.Altitude, devReceiver.Speed.InKnots, devReceiver.Speed.InKPH,
                    devReceiver.Bearing, devReceiver.Variation, devReceiver.VariationHemisphere, devReceiver.Mode, devReceiver.FixMode, devReceiver.FixTypeString, devReceiver.PDOPString,
                    strSatellites.Trim(), devReceiver.Track.Count));
            }
        }
    }
}
