/*
 * Turns a stream of NMEA 0183 text from a GPS receiver into a live device state. Device.Update
 * appends incoming text to a buffer, cuts out each complete "$...*hh" sentence and hands it to its
 * private Parser. The Parser checks the XOR checksum, splits the sentence on commas and raises one
 * event per value found, and Device's handlers copy those values into its properties. GSV
 * satellite reports land in fixed slots of a GpsSatellites list. After each Update, stale slots
 * are blanked and the position may be appended to a bounded Track list, while partial sentences
 * stay in the buffer for the next call.
 */
using System.Collections;
using System;
using System.Globalization;

namespace GpsNmea
{
    /// <summary>
    /// One slot of the satellite table filled from GSV sentences. LastSeen stays at
    /// DateTime.MinValue until the parser stamps it, so a blank slot always counts as older than 30
    /// seconds in Device.Update; Signal stays 0 when the satellite is not tracked.
    /// </summary>
    public class Satellite
    {
        private int _ID;
        private int _Elevation;
        private int _Azimuth;
        private bool _Tracking;
        private int _Signal;
        private DateTime _LastSeen = DateTime.MinValue;

        public int ID { get { return _ID; } set { _ID = value; } }
        public int Elevation { get { return _Elevation; } set { _Elevation = value; } }
        public int Azimuth { get { return _Azimuth; } set { _Azimuth = value; } }
        public bool Tracking { get { return _Tracking; } set { _Tracking = value; } }
        public int Signal { get { return _Signal; } set { _Signal = value; } }
        public DateTime LastSeen { get { return _LastSeen; } set { _LastSeen = value; } }

        public Satellite()
        {
        }
    }

    /// <summary>
    /// Typed list of Satellite over CollectionBase whose positions are fixed slots addressed by GSV
    /// position, so entries are replaced in place through the indexer rather than inserted or
    /// removed.
    /// </summary>
    public class GpsSatellites : CollectionBase
    {
        public GpsSatellites()
        {
        }

        /// <summary>
        /// Pre-fills intSatellites blank slots so indexes 0 to intSatellites-1 are valid for the
        /// indexer setter; zero or a negative count leaves the list empty.
        /// </summary>
        public GpsSatellites(int intSatellites)
        {
            for(int intPointer = 0; intPointer < intSatellites; intPointer++)
            {
                Add(new Satellite());
            }
        }

        public Satellite this[int index]
        {
            // The cast relies on every entry being a Satellite, which holds while entries arrive
            // only through Add and this setter.
            get { return (Satellite)List[index]; }
            set { List[index] = value; }
        }

        public int Add(Satellite satToAdd)
        {
            return List.Add(satToAdd);
        }
    }

    /// <summary>
    /// Holds the latest known receiver state and the text not yet parsed; its values change only
    /// when Update feeds text that yields valid sentences, or on Reset.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Text carried between Update calls that has not yet been consumed as a sentence, usually
        /// the start of an incomplete one.
        /// </summary>
        private string _Buffer = "";
        /// <summary>
        /// Latitude and Longitude are unsigned decimal degrees; the hemisphere strings carry the
        /// sign, which SignedLatitude and SignedLongitude apply.
        /// </summary>
        private double _Latitude = 0.00000;
        private string _LatHemisphere = Direction.North;
        private double _Longitude = 0.00000;
        private string _LongHemisphere = Direction.West;
        private DateTime _SatelliteDateTime = DateTime.UtcNow;
        private DeviceSpeed _Speed = new DeviceSpeed();
        private bool _GotFix = false;
        private double _Altitude = 0.00;
        private double _Bearing = 0.00;
        private double _Variation = 0.00;
        private string _VariationHemisphere = Direction.East;
        private string _Mode = GpsNmea.Mode.NotValid;
        private string _FixMode = "A";
        private int _FixType = -1;
        private double _PDOP = 100.0;
        /// <summary>
        /// Both constructors call Reset, which clears this list and refills it to the requested
        /// size.
        /// </summary>
        private GpsSatellites _Satellites = new GpsSatellites(12); /// 12 max
        /// <summary>
        /// The only Parser; its events are wired to this Device in AddEventHandlers.
        /// </summary>
        private Parser Parser = new Parser();
        private int _TrackLimit = -1;
        /// <summary>
        /// Each entry is a double[3] of signed longitude, signed latitude and altitude, oldest
        /// first.
        /// </summary>
        private ArrayList _Track = new ArrayList();

        public string Buffer { get { return _Buffer; } set { _Buffer = value; } }
        public double Latitude { get { return _Latitude; } set { _Latitude = value; } }
        public double Longitude { get { return _Longitude; } set { _Longitude = value; } }
        public string LatHemisphere { get { return _LatHemisphere; } set { _LatHemisphere = value; } }
        public string LongHemisphere { get { return _LongHemisphere; } set { _LongHemisphere = value; } }
        /// <summary>
        /// North keeps the value positive and any other hemisphere string negates it, e.g. Latitude
        /// 33.5 with "S" gives -33.5.
        /// </summary>
        public double SignedLatitude { get { if(LatHemisphere == Direction.North) { return Latitude; } else { return Latitude * -1.0; } } }
        /// <summary>
        /// East keeps the value positive and anything else negates it, e.g. 122.25 with "W" gives
        /// -122.25.
        /// </summary>
        public double SignedLongitude { get { if(LongHemisphere == Direction.East) { return Longitude; } else { return Longitude * -1.0; } } }
        /// <summary>
        /// Formats degrees and decimal minutes: whole degrees from Math.Floor, then the fraction
        /// times 60 with two decimals, e.g. 48.1173 with "N" gives "N 48° 7.04'".
        /// </summary>
        public string TextLatitude { get { return LatHemisphere + " " + Convert.ToInt32(Math.Floor(Latitude)).ToString() + "° " + ((Latitude - Math.Floor(Latitude))*60.00).ToString("F") + "'"; } }
        public string TextLongitude { get { return LongHemisphere + " " + Convert.ToInt32(Math.Floor(Longitude)).ToString() + "° " + ((Longitude - Math.Floor(Longitude))*60.00).ToString("F") + "'"; } }
        public DateTime SatelliteDateTime { get { return _SatelliteDateTime; } set { _SatelliteDateTime = value; } }
        public bool GotFix { get { return _GotFix; } set { _GotFix = value; } }
        public DeviceSpeed Speed { get { return _Speed; } set { _Speed = value; } }
        public double Altitude { get { return _Altitude; } set { _Altitude = value; } }
        public double Bearing { get { return _Bearing; } set { _Bearing = value; } }
        public double Variation { get { return _Variation; } set { _Variation = value; } }
        public string VariationHemisphere { get { return _VariationHemisphere; } set { _VariationHemisphere = value; } }
        public string Mode { get { return _Mode; } set { _Mode = value; } }
        public string FixMode { get { return _FixMode; } set { _FixMode = value; } }
        public int FixType { get { return _FixType; } set { _FixType = value; } }
        /// <summary>
        /// Labels the GSA fix type: 1, 2 and 3 get a label, while the initial -1 and any other
        /// value read "No Data".
        /// </summary>
        public string FixTypeString
        {
            get
            {
                string strDescription = "No Data";

                switch(FixType)
                {
                    case 1: strDescription = "No Fix"; break;
                    case 2: strDescription = "2D Fix"; break;
                    case 3: strDescription = "3D Fix"; break;
                }

                return strDescription;
            }
        }
        public double PDOP { get { return _PDOP; } set { _PDOP = value; } }
        /// <summary>
        /// Buckets PDOP by inclusive upper bounds 1, 2, 3, 5, 7.5, 10, 15 and 50; e.g. 4.2 gives
        /// "Good" and the reset value 100 gives "None".
        /// </summary>
        public string PDOPString
        {
            get
            {
                if(PDOP <= 1.0)
                {
                    return "Perfect";
                }
                else
                {
                    if(PDOP <= 2.0)
                    {
                        return "Excellent";
                    }
                    else
                    {
                        if(PDOP <= 3.0)
                        {
                            return "Very Good";
                        }
                        else
                        {
                            if(PDOP <= 5.0)
                            {
                                return "Good";
                            }
                            else
                            {
                                if(PDOP <= 7.5)
                                {
                                    return "Okay";
                                }
                                else
                                {
                                    if(PDOP <= 10.0)
                                    {
                                        return "Fair";
                                    }
                                    else
                                    {
                                        if(PDOP <= 15.0)
                                        {
                                            return "Poor";
                                        }
                                        else
                                        {
                                            if(PDOP <= 50.0)
                                            {
                                                return "Awful";
                                            }
                                            else
                                            {
                                                return "None";
                                            }
                                        }
                                    }
                                }
                            }                            
                        }                        
                    }
                }   
            }
        }
        public GpsSatellites Satellites { get { return _Satellites; } set { _Satellites = value; } }
        public int TrackLimit { get { return _TrackLimit; } set { _TrackLimit = value; } }
        public ArrayList Track { get { return _Track; } set { _Track = value; } }

        /// <summary>
        /// Handlers are attached before any text can be parsed, because Parser raises its events
        /// without checking for subscribers; Reset then gives 12 satellite slots.
        /// </summary>
        public Device()
        {
            AddEventHandlers();
            Reset();
        }

        /// <summary>
        /// Same as the default constructor but with intSatellites slots; GSV reports for positions
        /// at or beyond that count are dropped by OnSatelliteFound.
        /// </summary>
        public Device(int intSatellites)
        {
            AddEventHandlers();
            Reset(intSatellites);
        }

        /// <summary>
        /// Wires each of the 13 Parser events to its handler below. The handlers copy their
        /// arguments into properties, so a value persists until the next sentence carrying the same
        /// field overwrites it.
        /// </summary>
        private void AddEventHandlers()
        {
            this.Parser.PositionFound += new GpsNmea.Parser.PositionFoundEventHandler(OnPositionFound);
            this.Parser.DateTimeFound += new GpsNmea.Parser.DateTimeFoundEventHandler(OnDateTimeFound);
            this.Parser.GotFix += new GpsNmea.Parser.GotFixEventHandler(OnGotFix);
            this.Parser.LostFix += new GpsNmea.Parser.LostFixEventHandler(OnLostFix);
            this.Parser.SpeedFound += new GpsNmea.Parser.SpeedFoundEventHandler(OnSpeedFound);
            this.Parser.BearingFound += new GpsNmea.Parser.BearingFoundEventHandler(OnBearingFound);
            this.Parser.VariationFound += new GpsNmea.Parser.VariationFoundEventHandler(OnVariationFound);
            this.Parser.ModeFound += new GpsNmea.Parser.ModeFoundEventHandler(OnModeFound);
            this.Parser.AltitudeFound += new GpsNmea.Parser.AltitudeFoundEventHandler(OnAltitudeFound);
            this.Parser.SatelliteFound += new GpsNmea.Parser.SatelliteFoundEventHandler(OnSatelliteFound);
            this.Parser.PdopFound += new GpsNmea.Parser.PdopFoundEventHandler(OnPdopFound);
            this.Parser.FixModeFound += new GpsNmea.Parser.FixModeFoundEventHandler(OnFixModeFound);
            this.Parser.FixTypeFound += new GpsNmea.Parser.FixTypeFoundEventHandler(OnFixTypeFound);
        }

        private void OnFixModeFound(string strFixMode)
        {
            this.FixMode = strFixMode;
        }

        private void OnFixTypeFound(int intFixType)
        {
            this.FixType = intFixType;
        }

        private void OnPdopFound(double dblPdop)
        {
            this.PDOP = dblPdop;
        }

        private void OnPositionFound(double dblLatitude, string strLatHemisphere, double dblLongitude, string strLongHemisphere)
        {
            this.Latitude = dblLatitude;
            this.LatHemisphere = strLatHemisphere;
            this.Longitude = dblLongitude;
            this.LongHemisphere = strLongHemisphere;
        }

        private void OnDateTimeFound(DateTime dtCurrentUtcTime)
        {
            this.SatelliteDateTime = dtCurrentUtcTime;
        }

        private void OnGotFix()
        {
            this.GotFix = true;
        }

        private void OnLostFix()
        {
            this.GotFix = false;
        }

        /// <summary>
        /// Speed is stored in knots only; DeviceSpeed derives the other units from it.
        /// </summary>
        private void OnSpeedFound(double dblSpeed)
        {
            this.Speed.InKnots = dblSpeed;
        }

        private void OnBearingFound(double dblBearing)
        {
            this.Bearing = dblBearing;
        }

        private void OnVariationFound(double dblVariation, string strVariationDirection)
        {
            this.Variation = dblVariation;
            this.VariationHemisphere = strVariationDirection;
        }

        private void OnModeFound(string strMode)
        {
            this.Mode = strMode;
        }

        private void OnAltitudeFound(double dblAltitude)
        {
            this.Altitude = dblAltitude;
        }

        /// <summary>
        /// Writes the satellite into the slot given by the GSV message numbering; positions outside
        /// the current list are ignored, so the list never grows here.
        /// </summary>
        private void OnSatelliteFound(int intSatPosition, Satellite satFound)
        {
            if(intSatPosition >= 0 && intSatPosition < this.Satellites.Count)
            {
                this.Satellites[intSatPosition] = satFound;
            }
        }

        /// <summary>
        /// Uses 12 slots, the same size the field initializer creates.
        /// </summary>
        public void Reset()
        {
            Reset(12);
        }

        /// <summary>
        /// The list is refilled with intSatellites entries.
        /// </summary>
        public void Reset(int intSatellites)
        {
            // Returns every field to its start value; emptying Buffer also discards any partial
            // sentence waiting for more text.
            Buffer = "";
            Latitude = 0.00000;
            LatHemisphere = Direction.North;
            Longitude = 00.00000;
            LongHemisphere = Direction.West;
            // Emptied first so the loop below leaves exactly intSatellites slots whatever the
            // previous size was.
            Satellites.Clear();
            SatelliteDateTime = DateTime.UtcNow;
            GotFix = false;
            Speed.InKnots = 0.00;
            Altitude = 0.00;
            Bearing = 0.00;
            Variation = 0.00;
            VariationHemisphere = Direction.West;
            Mode = GpsNmea.Mode.NotValid;
            FixMode = "A";
            FixType = -1;
            PDOP = 100.00;
            TrackLimit = -1;
            Track.Clear();

            for(int intSatellite = 0; intSatellite < intSatellites; intSatellite++)
            {
                Satellites.Add(new Satellite());
            }
        }

        /// <summary>
        /// Feed raw receiver text in pieces of any size. Every complete sentence now in the buffer
        /// is parsed first, then satellites are aged out and the track is updated; those last two
        /// steps run on every call even when no sentence completed.
        /// </summary>
        public void Update(string strBuffer)
        {
            DateTime dtNow;
            double[] dblTrackEntry;

            // Appending first lets a sentence split across calls be joined before extraction.
            this.Buffer = this.Buffer + strBuffer;

            // Text before the first '$' is the tail of a sentence that began before the stream
            // was joined, so it is passed over.
            if(this.Buffer.IndexOf("$") > 0)
            {
                this.Buffer = this.Buffer.Substring(this.Buffer.IndexOf("$"));
            }

            // A sentence is complete once there is a '$', a later '*' and the two checksum
            // characters after the '*'; otherwise the loop stops and the text waits for the next
            // call, e.g. "$GPGGA,...*4" stays buffered until its last checksum digit arrives.
            while(this.Buffer.IndexOf("$") > -1 && this.Buffer.IndexOf("*") > -1 && this.Buffer.IndexOf("*") > this.Buffer.IndexOf("$") && this.Buffer.Length >= this.Buffer.IndexOf("*") + 3)
            {
                // Takes the text from '$' through '*hh' inclusive, the shape IsValid and Parse
                // expect: their Length-4 slicing relies on the sentence ending exactly at the
                // second checksum digit.
                string strSentence = this.Buffer.Substring(this.Buffer.IndexOf("$"), this.Buffer.IndexOf("*") + 3 - this.Buffer.IndexOf("$")); // Copy Sentence without CrLf

                // When nothing follows the checksum, the buffer is emptied outright, since
                // Substring starting one past the end would throw.
                if(this.Buffer.Length > this.Buffer.IndexOf("*") + 3)
                {
                    this.Buffer = this.Buffer.Substring(this.Buffer.IndexOf("*") + 4); // Use +4 to skip the character after the checksum.
                }
                else
                {
                    this.Buffer = "";
                }

                // Sentences longer than 80 characters, or holding a second '$', are dropped
                // unparsed; NMEA 0183 caps a sentence at 82 characters including CR LF.
                if(strSentence.Length <= 80 && strSentence.IndexOf("$", 1) < 0)
                {
                    Parser.Parse(strSentence);
                }
            }

            // Local time matches the DateTime.Now stamp Parser puts on LastSeen, so the 30-second
            // window compares like with like.
            dtNow = DateTime.Now;

            for(int intSatellite = 0; intSatellite < this.Satellites.Count; intSatellite++)
            {
                // Slots not refreshed by a GSV report in the last 30 seconds, blank ones included,
                // are replaced with a new blank Satellite.
                if(this.Satellites[intSatellite].LastSeen < dtNow.AddSeconds(-30))
                {
                    this.Satellites[intSatellite] = new Satellite();
                }
            }

            // A coordinate of exactly 0 is treated as no position yet, which is what Reset leaves
            // behind.
            if(this.TrackLimit != 0 && this.SignedLatitude != 0 && this.SignedLongitude != 0) /// TrackLimit of 0 means disable tracking.
            {
                if(this.Track.Count == 0 || (((double[])this.Track[this.Track.Count-1])[0] != this.SignedLongitude || ((double[])this.Track[this.Track.Count-1])[1] != this.SignedLatitude || ((double[])this.Track[this.Track.Count-1])[2] != this.Altitude)) /// Only record a track entry when the values change.
                {
                    // The order is longitude, latitude, altitude, matching indexes 0, 1 and 2 in
                    // the comparison above.
                    dblTrackEntry = new double[3] {this.SignedLongitude, this.SignedLatitude, this.Altitude};
                    this.Track.Add(dblTrackEntry);
                }
            }

            if(this.TrackLimit > 0) /// TrackLimit less than 1 means no limit.
            {
                // Drops the oldest entries from the front; e.g. limit 100 with 103 entries removes
                // entries 0 to 2, after which the count equals the limit and the loop ends.
                while(this.Track.Count > this.TrackLimit)
                {
                    this.Track.RemoveRange(0,this.Track.Count - this.TrackLimit);
                }
            }
        }

        /// <summary>
        /// Stores only knots; every other unit multiplies by a fixed factor on read and divides it
        /// out on write, so setting any unit updates them all. E.g. InKnots 10 reads as 18.52 in
        /// InKPH, and setting InKPH to 18.52 stores 10 knots.
        /// </summary>
        public class DeviceSpeed
        {
            private double _InKnots;

            public double InKnots { get { return _InKnots; } set { _InKnots = value; } }
            public double InMPH { get { return InKnots * 1.1507788; } set { InKnots = value / 1.1507788; } }
            public double InKPH { get { return InKnots * 1.852; } set { InKnots = value / 1.852; } }
            public double InFPS { get { return InKnots * 1.6878137; } set { InKnots = value / 1.6878137; } }
            public double InMPS { get { return InKnots * 0.5144456; } set { InKnots = value / 0.5144456; } }
            public double InLights { get { return InKnots * 1.715408e-09; } set { InKnots = value / 1.715408e-09; } }

            public DeviceSpeed()
            {                
            }
        }
    }

    /// <summary>
    /// Values of the RMC mode word as copied into Device.Mode; NotValid is also the reset value.
    /// </summary>
    public class Mode
    {
        public const string Autonomous = "A";
        public const string Differential = "D";
        public const string Estimated = "E";
        public const string NotValid = "N";
    }

    public class Protocol
    {
        public void ParseSentence(string strSentence)
        {

        }
    }

    /// <summary>
    /// Checks and decodes one NMEA sentence at a time and reports results only through events, one
    /// per value; it keeps no state besides its culture, so sentences can arrive in any order.
    /// </summary>
    public class Parser
    {
        public delegate void PositionFoundEventHandler(double dblLatitude, string strLatHemisphere, double dblLongitude, string strLongHemisphere);
        public event PositionFoundEventHandler PositionFound;

        public delegate void DateTimeFoundEventHandler(DateTime dtCurrentUtcTime);
        public event DateTimeFoundEventHandler DateTimeFound;

        public delegate void GotFixEventHandler();
        public event GotFixEventHandler GotFix;

        public delegate void LostFixEventHandler();
        public event LostFixEventHandler LostFix;

        public delegate void SpeedFoundEventHandler(double dblSpeed);
        public event SpeedFoundEventHandler SpeedFound;

        public delegate void BearingFoundEventHandler(double dblBearing);
        public event BearingFoundEventHandler BearingFound;

        public delegate void VariationFoundEventHandler(double dblVariation, string strVariationDirection);
        public event VariationFoundEventHandler VariationFound;

        public delegate void ModeFoundEventHandler(string strMode);
        public event ModeFoundEventHandler ModeFound;

        public delegate void AltitudeFoundEventHandler(double dblAltitude);
        public event AltitudeFoundEventHandler AltitudeFound;

        public delegate void SatelliteFoundEventHandler(int intSatPosition, Satellite satFound);
        public event SatelliteFoundEventHandler SatelliteFound;

        public delegate void FixModeFoundEventHandler(string strFixMode);
        public event FixModeFoundEventHandler FixModeFound;

        public delegate void FixTypeFoundEventHandler(int intFixType);
        public event FixTypeFoundEventHandler FixTypeFound;

        public delegate void PdopFoundEventHandler(double dblPdop);
        public event PdopFoundEventHandler PdopFound;

        /// <summary>
        /// en-US fixes '.' as the decimal separator for double.Parse, whatever culture the host
        /// runs under.
        /// </summary>
        private CultureInfo NmeaCulture = new CultureInfo("en-US");

        /// <summary>
        /// Expects one sentence from '$' through '*hh' with no line ending. Sentences that fail the
        /// checksum are ignored silently, as are valid sentences whose type is none of the four
        /// handled below.
        /// </summary>
        public void Parse(string strSentence)
        {
            string strWorkSentence;
            string[] strWords;

            if(IsValid(strSentence) == true)
            {
                // Strips the leading '$' and the trailing '*hh', e.g. "$GPGSA,A,3,...*1E" becomes
                // "GPGSA,A,3,...", so word 0 is the sentence type.
                strWorkSentence = strSentence.Substring(1, strSentence.Length-4);
                strWords = strWorkSentence.Split(",".ToCharArray());

                switch(strWords[0])
                {
                    case SentenceType.GPRMC: ParseGprmc(strWords); break;
                    case SentenceType.GPGSV: ParseGpgsv(strWords); break;
                    case SentenceType.GPGGA: ParseGpgga(strWords); break;
                    case SentenceType.GPGSA: ParseGpgsa(strWords); break;
                }
            }
        }

        /// <summary>
        /// Each group of fields is checked for presence and length on its own, so a sentence with
        /// some empty fields still reports the rest. The status word is checked on every call: "A"
        /// raises GotFix, and anything else, including a missing field, raises LostFix.
        /// </summary>
        private void ParseGprmc(string[] strWords)
        {
            double dblLatDegrees;
            double dblLongDegrees;
            int intHour;
            int intMinute;
            int intSecond;
            int intMilliseconds;
            int intYear;
            int intMonth;
            int intDay;

            if(strWords.Length > GPRMC.LongHemisphere && strWords[GPRMC.Latitude] != "" && strWords[GPRMC.LatHemisphere] != "" && strWords[GPRMC.Longitude] != "" && strWords[GPRMC.LongHemisphere] != "")
            {
                // Latitude is ddmm.mmmm and longitude dddmm.mmmm: the leading two or three digits
                // are degrees, and the rest are minutes divided by 60. E.g. "4807.038" gives 48 +
                // 7.038/60 = 48.1173, and "01131.000" gives 11 + 31/60 = 11.5167.
                dblLatDegrees = double.Parse(strWords[GPRMC.Latitude].Substring(0,2), NmeaCulture);
                dblLongDegrees = double.Parse(strWords[GPRMC.Longitude].Substring(0,3), NmeaCulture);

                dblLatDegrees = dblLatDegrees + (double.Parse(strWords[GPRMC.Latitude].Substring(2), NmeaCulture) / 60);                              
                dblLongDegrees = dblLongDegrees + (double.Parse(strWords[GPRMC.Longitude].Substring(3), NmeaCulture) / 60);

                // The hemisphere letters pass through as given, so Device keeps unsigned degrees
                // plus the letters.
                PositionFound(dblLatDegrees, strWords[GPRMC.LatHemisphere], dblLongDegrees, strWords[GPRMC.LongHemisphere]);
            }

            if(strWords.Length > GPRMC.DateStamp && strWords[GPRMC.TimeStamp] != "" && strWords[GPRMC.DateStamp] != "")
            {
                // The time is hhmmss with optional fractional seconds. The first three digits
                // after the dot, padded with zeros, are the milliseconds, so "123519.5" gives 500.
                intHour = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(0,2));
                intMinute = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(2,2));
                intSecond = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(4,2));
                intMilliseconds = 0;
                if(strWords[GPRMC.TimeStamp].Length > 7)
                {
                    intMilliseconds = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(7).PadRight(3, '0').Substring(0, 3));
                }
                // The date is ddmmyy, and the two-digit year is taken as 2000 plus yy.
                intYear = Convert.ToInt32(strWords[GPRMC.DateStamp].Substring(4,2));
                intMonth = Convert.ToInt32(strWords[GPRMC.DateStamp].Substring(2,2));
                intDay = Convert.ToInt32(strWords[GPRMC.DateStamp].Substring(0,2));

                DateTimeFound(new DateTime(intYear + 2000, intMonth, intDay, intHour, intMinute, intSecond, intMilliseconds, DateTimeKind.Utc));
            }
            else if(strWords.Length > GPRMC.TimeStamp && strWords[GPRMC.TimeStamp] != "")
            {
                intHour = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(0,2));
                intMinute = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(2,2));
                intSecond = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(4,2));
                intMilliseconds = 0;
                if(strWords[GPRMC.TimeStamp].Length > 7)
                {
                    intMilliseconds = Convert.ToInt32(strWords[GPRMC.TimeStamp].Substring(7).PadRight(3, '0').Substring(0, 3));
                }
                // Without a date stamp, the time is placed on the host's current UTC date.
                intYear = DateTime.UtcNow.Year;
                intMonth = DateTime.UtcNow.Month;
                intDay = DateTime.UtcNow.Day;

                DateTimeFound(new DateTime(intYear, intMonth, intDay, intHour, intMinute, intSecond, intMilliseconds, DateTimeKind.Utc));
            }

            if(strWords.Length > GPRMC.GotFix && strWords[GPRMC.GotFix] == "A")
            {
                GotFix();
            }
            else
            {
                LostFix();
            }

            if(strWords.Length > GPRMC.Speed && strWords[GPRMC.Speed] != "")
            {                
                SpeedFound(double.Parse(strWords[GPRMC.Speed], NmeaCulture)); // RMC provides knots, we save knots and provide conversions in properties.
            }

            if(strWords.Length > GPRMC.Bearing && strWords[GPRMC.Bearing] != "")
            {
                BearingFound(double.Parse(strWords[GPRMC.Bearing], NmeaCulture));
            }

            if(strWords.Length > GPRMC.VariationHemisphere && strWords[GPRMC.Variation] != "" && strWords[GPRMC.VariationHemisphere] != "")
            {
                VariationFound(double.Parse(strWords[GPRMC.Variation], NmeaCulture), strWords[GPRMC.VariationHemisphere]);
            }

            if(strWords.Length > GPRMC.Mode && strWords[GPRMC.Mode] != "")
            {
                ModeFound(strWords[GPRMC.Mode]);
            }
        }

        /// <summary>
        /// A GSV sentence carries up to four satellites, at words 4-7, 8-11, 12-15 and 16-19. All
        /// four slots are reported on each call, so a short final message blanks the slots it does
        /// not fill.
        /// </summary>
        private void ParseGpgsv(string[] strWords)
        {
            /// 4 Fields per satellite per sentence
            for(int intLoopPointer = GPGSV.Satellite1_ID; intLoopPointer <= GPGSV.Satellite4_Signal; intLoopPointer += 4)
            {
                int intMessageNumber = Convert.ToInt32(strWords[GPGSV.MessageNumber]);
                // The slot is (word/4)-1 plus 4 for each earlier message, so message 1 fills slots
                // 0-3 and message 3 fills 8-11; e.g. message 2 at word 12 gives 12/4 - 1 + 4 = 6.
                int intSatPosition = (intLoopPointer/4)-1 + ((intMessageNumber - 1) * 4);
                
                // If the ID, elevation or azimuth is empty, or the sentence is too short, the slot
                // is cleared. An empty signal is a satellite in view but not tracked.
                if(strWords.Length > intLoopPointer + 3 && strWords[intLoopPointer] != "" && strWords[intLoopPointer + 1] != "" && strWords[intLoopPointer + 2] != "")
                {
                    Satellite satFound = new Satellite();
                    satFound.ID = Convert.ToInt32(strWords[intLoopPointer]);
                    satFound.Elevation = Convert.ToInt32(strWords[intLoopPointer + 1]);
                    satFound.Azimuth = Convert.ToInt32(strWords[intLoopPointer + 2]);
                    satFound.Tracking = strWords[intLoopPointer + 3] != "";
                    if(satFound.Tracking == true)
                    {
                        satFound.Signal = Convert.ToInt32(strWords[intLoopPointer + 3]);
                    }
                    satFound.LastSeen = DateTime.Now;

                    SatelliteFound(intSatPosition, satFound);
                }
                else
                {
                    SatelliteFound(intSatPosition, new Satellite());
                }
            }            
        }

        /// <summary>
        /// Only altitude is read from GGA; position and time come from RMC.
        /// </summary>
        private void ParseGpgga(string[] strWords)
        {
            if(strWords.Length > GPGGA.Altitude && strWords[GPGGA.Altitude] != "")
            {
                AltitudeFound(double.Parse(strWords[GPGGA.Altitude], NmeaCulture)); // GPGGA provides meters, we save meters.
            }
        }

        /// <summary>
        /// Reads fix mode, fix type and PDOP, skipping the satellite ID words that lie between
        /// them.
        /// </summary>
        private void ParseGpgsa(string[] strWords)
        {
            if(strWords.Length > GPGSA.FixMode && strWords[GPGSA.FixMode] != "")
            {
                FixModeFound(strWords[GPGSA.FixMode]);
            }

            if(strWords.Length > GPGSA.FixType && strWords[GPGSA.FixType] != "")
            {
                FixTypeFound(Convert.ToInt32(strWords[GPGSA.FixType]));
            }

            if(strWords.Length > GPGSA.PDOP && strWords[GPGSA.PDOP] != "")
            {
                PdopFound(double.Parse(strWords[GPGSA.PDOP], NmeaCulture));
            }
        }

        /// <summary>
        /// The checksum is the XOR of every character between '$' and '*', written as two hex
        /// digits, and the comparison with the uppercase X2 text is case-sensitive. Any exception,
        /// such as a missing '*', too short a string or a character above 255 that Convert.ToByte
        /// rejects, makes the sentence invalid. ToCharArray(1, Length-4) relies on the sentence
        /// ending right after the checksum, as Update guarantees.
        /// </summary>
        private bool IsValid(string strSentence)
        {
            string strChecksum;
            char[] blocks;
            Byte btCalcChecksum;

            try
            {
                strChecksum = strSentence.Substring(strSentence.IndexOf("*") + 1,2);
                blocks = strSentence.ToCharArray(1, strSentence.Length-4);
                btCalcChecksum = Convert.ToByte(blocks[0]);

                for(int intBlock = 1; intBlock < blocks.Length; intBlock++)
                {
                    btCalcChecksum ^= Convert.ToByte(blocks[intBlock]);
                }

                if(btCalcChecksum.ToString("X2") == strChecksum)
                {
                    return true;
                }
                else 
                {
                    return false;
                }                
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Hemisphere letters as they appear in RMC; Device compares against North and East to choose
    /// the sign.
    /// </summary>
    public static class Direction
    {
        public const string North = "N";
        public const string South = "S";
        public const string East = "E";
        public const string West = "W";
    }
}
