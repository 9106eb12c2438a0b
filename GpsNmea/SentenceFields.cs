/*
 * Names the NMEA sentence types and the zero-based word positions inside each sentence once
 * Parser.Parse has stripped '$' and '*hh' and split on commas, so word 0 is the sentence type.
 */
namespace GpsNmea
{
    /// <summary>
    /// Each value is the type exactly as it follows '$', which Parser.Parse compares against word
    /// 0.
    /// </summary>
    public static class SentenceType
    {
        public const string GPGGA = "GPGGA"; // GPS Fixed Data
	    public const string GPGLL = "GPGLL"; // Global Position Lat Long
	    public const string GPGSA = "GPGSA"; // DOP and Active Satellites
	    public const string GPGSV = "GPGSV"; // Satellites in View
	    public const string GPRMC = "GPRMC"; // Recommended Minimum Specific
	    public const string GPVTG = "GPVTG"; // Course Over Ground
    }
    
    /// <summary>
    /// Follows the RMC layout: time hhmmss, status letter, position with hemispheres, speed in
    /// knots, course, date ddmmyy and magnetic variation. The mode letter at 12 is absent from
    /// shorter sentences, hence the length checks in ParseGprmc.
    /// </summary>
    public static class GPRMC
    {
        public const int SentenceIdentifier = 0;
        public const int TimeStamp = 1;
        public const int GotFix = 2;
        public const int Latitude = 3;
        public const int LatHemisphere = 4;
        public const int Longitude = 5;
        public const int LongHemisphere = 6;
        public const int Speed = 7;
        public const int Bearing = 8;
        public const int DateStamp = 9;
        public const int Variation = 10;
        public const int VariationHemisphere = 11;
        public const int Mode = 12;
    }

    /// <summary>
    /// Four words per satellite, in the order ID, elevation, azimuth, signal; ParseGpgsv steps from
    /// Satellite1_ID to Satellite4_Signal in fours rather than naming each entry.
    /// </summary>
    public static class GPGSV
    {
        public const int SentenceIdentifier = 0;
        public const int MessageCount = 1;
        public const int MessageNumber = 2;
        public const int TotalSatellites = 3;
        public const int Satellite1_ID = 4;
        public const int Satellite1_Elevation = 5;
        public const int Satellite1_Azimuth = 6;
        public const int Satellite1_Signal = 7;
        public const int Satellite2_ID = 8;
        public const int Satellite2_Elevation = 9;
        public const int Satellite2_Azimuth = 10;
        public const int Satellite2_Signal = 11;
        public const int Satellite3_ID = 12;
        public const int Satellite3_Elevation = 13;
        public const int Satellite3_Azimuth = 14;
        public const int Satellite3_Signal = 15;
        public const int Satellite4_ID = 16;
        public const int Satellite4_Elevation = 17;
        public const int Satellite4_Azimuth = 18;
        public const int Satellite4_Signal = 19;
    }

    /// <summary>
    /// Altitude at 9 is in the unit given at 10.
    /// </summary>
    public static class GPGGA
    {
        public const int SentenceIdentifier = 0;
        public const int TimeStamp = 1;
        public const int Latitude = 2;
        public const int LatHemisphere = 3;
        public const int Longitude = 4;
        public const int LongHemisphere = 5;
        public const int FixQuality = 6;
        public const int NumberOfSatellites = 7;
        public const int HDOP = 8;
        public const int Altitude = 9;
        public const int AltitudeUnit = 10;
        public const int GeoidalHeight = 11;
        public const int GeoidalUnit = 12;
        public const int DgpsAge = 13;
        public const int DiffRefStationID = 14;
    }

    /// <summary>
    /// Words 3 to 14 hold the IDs of up to 12 satellites used in the fix, which is why PDOP sits at
    /// 15.
    /// </summary>
    public static class GPGSA
    {
        public const int SentenceIdentifier = 0;
        public const int FixMode = 1;
        public const int FixType = 2;
        public const int PDOP = 15;
        public const int HDOP = 16;
        public const int VDOP = 17;
    }
}
