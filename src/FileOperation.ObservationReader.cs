/*
 * Parses RINEX 2 observation text into EpochObserv records: a header loop, then a body loop. The
 * header loop maps each observation code through RinexUtility.Types and keeps a null placeholder
 * for an unknown code, so type index k still names value column k. The body loop moves one index n
 * through each epoch line, its satellite continuation lines and a fixed-size block per satellite,
 * so every step must consume exactly the lines it reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Code;
using GPSData;

namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// Reads a RINEX 2.10/2.11 observation file into obs (GPS, GLONASS and BeiDou satellites;
        /// other systems are skipped, as are event records with a flag above 1). A blank field is
        /// 0. frequencyNum becomes the number of bands that the observation types carry. Throws
        /// when the file is not a RINEX observation file.
        /// </summary>
        public static void readGnssOFile(string path, ref List<EpochObserv> obs, ref int frequencyNum)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0 || !lines[0].Contains("RINEX VERSION / TYPE") || Field(lines[0], 20, 1) != "O")
            {
                throw new InvalidDataException(path + " is not a RINEX observation file");
            }
            // Column 41 holds the file's satellite system, and blank means GPS. This letter stands
            // in for satellite names whose system column is blank.
            char fileSystem = Field(lines[0], 40, 1) == "" ? 'G' : lines[0][40];
            List<RinexUtility.ObsType> types = new List<RinexUtility.ObsType>();
            List<int> bands = new List<int>();
            int ntypes = 0, n = 0;
            for (; n < lines.Length && !lines[n].Contains("END OF HEADER"); n++)
            {
                if (lines[n].Contains("# / TYPES OF OBSERV"))
                {
                    // Only the first line of a group carries a count, so continuation lines keep
                    // ntypes. Codes are two characters at columns 10 + 6k, and collection stops at
                    // ntypes.
                    ntypes = Field(lines[n], 0, 6) == "" ? ntypes : GPSBasicCalculation.Str2Digit(Field(lines[n], 0, 6));
                    for (int k = 0; k < 9 && types.Count < ntypes; k++)
                    {
                        string code = Field(lines[n], 10 + 6 * k, 2);
                        RinexUtility.ObsType type = Array.Find(RinexUtility.Types, t => t.Code == code);
                        types.Add(type);
                        if (type != null && !bands.Contains(type.Band))
                        {
                            bands.Add(type.Band);
                        }
                    }
                }
            }
            if (n == lines.Length || ntypes == 0)
            {
                throw new InvalidDataException(path + " has no observation types or no END OF HEADER");
            }
            frequencyNum = bands.Count;
            obs.Clear();
            // Five values fit on a line, rounded up: 5 types need 1 line, and 7 need 2.
            int linesPerSat = (ntypes + 4) / 5;
            for (n++; n < lines.Length;)
            {
                string line = lines[n++];
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                // Flags above 1 mark event records whose nsat field counts the lines that follow,
                // so those lines are skipped unread; epochs with flag 1 are kept.
                int flag = GPSBasicCalculation.Str2Digit(Field(line, 28, 1));
                int nsat = GPSBasicCalculation.Str2Digit(Field(line, 29, 3));
                if (flag > 1)
                {
                    n += nsat;
                    continue;
                }
                int year = GPSBasicCalculation.Str2Digit(Field(line, 1, 2));
                // Two-digit years below 80 become 20xx and the rest 19xx, so 21 gives 2021 and 98
                // gives 1998.
                GPStime time = new GPStime(year < 80 ? year + 2000 : year + 1900, GPSBasicCalculation.Str2Digit(Field(line, 4, 2)),
                    GPSBasicCalculation.Str2Digit(Field(line, 7, 2)), GPSBasicCalculation.Str2Digit(Field(line, 10, 2)),
                    GPSBasicCalculation.Str2Digit(Field(line, 13, 2)), GPSBasicCalculation.Str2Double(Field(line, 15, 11)));
                List<string> sats = new List<string>();
                for (int k = 0; k < nsat; k++)
                {
                    // Every 12 names continue on the next line; n has already passed the epoch
                    // line, so this read consumes the continuation.
                    if (k > 0 && k % 12 == 0)
                    {
                        line = lines[n++];
                    }
                    sats.Add(Field(line, 32 + 3 * (k % 12), 3).PadLeft(3));
                }
                List<GpsObsev> gps = new List<GpsObsev>();
                List<GlonassObsev> glo = new List<GlonassObsev>();
                List<CmpObsev> cmp = new List<CmpObsev>();
                foreach (string sat in sats)
                {
                    char system = sat[0] == ' ' ? fileSystem : sat[0];
                    // Systems other than R, C and G still get an object and consume their lines,
                    // but they are not stored.
                    GpsObsev o = system == 'R' ? new GlonassObsev() : system == 'C' ? new CmpObsev() : new GpsObsev();
                    o.Prn = (short)GPSBasicCalculation.Str2Digit(sat.Substring(1));
                    for (int k = 0; k < ntypes; k++)
                    {
                        if (types[k] != null)
                        {
                            // Value k sits on line k / 5 of the satellite's block, in the first 14
                            // of the 16 columns of slot k % 5. A line past the end of the file
                            // reads as blank.
                            string text = n + k / 5 < lines.Length ? lines[n + k / 5] : "";
                            types[k].Set(o, GPSBasicCalculation.Str2Double(Field(text, 16 * (k % 5), 14)));
                        }
                    }
                    // n is advanced for every satellite, including unknown types and unstored
                    // systems, so the next block starts on its own line.
                    n += linesPerSat;
                    if (system == 'G')
                    {
                        gps.Add(o);
                    }
                    else if (system == 'R')
                    {
                        glo.Add((GlonassObsev)o);
                    }
                    else if (system == 'C')
                    {
                        cmp.Add((CmpObsev)o);
                    }
                }
                EpochObserv epoch = new EpochObserv();
                epoch.EpochTime = time;
                epoch.Gps.GpsObsevN = gps.ToArray();
                epoch.Gps.obsnum = gps.Count;
                // Gps and Cmp get their own copies of the epoch time rather than sharing
                // EpochTime; Glo has no time field, and Gal stays empty.
                epoch.Gps.Gpstime = time.Clone();
                epoch.Glo.GlonassObsevN = glo.ToArray();
                epoch.Glo.obsnum = glo.Count;
                epoch.Cmp.CmpObsevN = cmp.ToArray();
                epoch.Cmp.obsnum = cmp.Count;
                epoch.Cmp.Gpstime = time.Clone();
                obs.Add(epoch);
            }
        }

        /// <summary>
        /// Columns start to start + length of a line, trimmed; "" past its end.
        /// </summary>
        static string Field(string line, int start, int length)
        {
            // Short lines are cut to what exists, so Field("abc", 1, 5) gives "bc" rather than
            // throwing.
            return start >= line.Length ? "" : line.Substring(start, Math.Min(length, line.Length - start)).Trim();
        }
    }
}
