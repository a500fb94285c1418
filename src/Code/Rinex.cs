/*
 * Writes epochs of GPS, GLONASS and BeiDou observations as RINEX 2.11 observation text.
 * RinexHeader holds one flag per observation type. WriteRinexFile keeps the Types entries whose
 * flag is 1, in table order, and that single list fixes both the types header and the column order
 * of every satellite record. The observation reader also uses the Types table to map codes to
 * fields, and RinexBuilder.SaveRinexOfile only forwards to WriteRinexFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GPSData;

namespace Code
{
    /// <summary>
    /// Which observation types a written RINEX observation file carries (1 = written).
    /// </summary>
    public class RinexHeader
    {
        public int start_C1, start_P1, start_L1, start_D1, start_S1;
        public int start_C2, start_P2, start_L2, start_D2, start_S2;
        public int start_C5, start_L5, start_D5, start_S5;
    }

    /// <summary>
    /// RINEX 2 observation types and the observation fields they stand for.
    /// </summary>
    public static class RinexUtility
    {
        /// <summary>
        /// Band groups types by frequency, which the reader uses to count bands. Mark reads the
        /// type's flag from a header, and Get and Set read and write the matching GpsObsev field.
        /// </summary>
        public class ObsType
        {
            public string Code;
            public int Band;
            public Func<RinexHeader, int> Mark;
            public Func<GpsObsev, double> Get;
            public Action<GpsObsev, double> Set;
        }

        /// <summary>
        /// Table order is the written column order. C2 maps to the C2A slot and C5 to P5, so those
        /// codes do not use same-named fields.
        /// </summary>
        public static readonly ObsType[] Types =
        {
            new ObsType { Code = "C1", Band = 1, Mark = h => h.start_C1, Get = o => o.C1, Set = (o, v) => o.C1 = v },
            new ObsType { Code = "P1", Band = 1, Mark = h => h.start_P1, Get = o => o.P1, Set = (o, v) => o.P1 = v },
            new ObsType { Code = "L1", Band = 1, Mark = h => h.start_L1, Get = o => o.L1, Set = (o, v) => o.L1 = v },
            new ObsType { Code = "D1", Band = 1, Mark = h => h.start_D1, Get = o => o.D1, Set = (o, v) => o.D1 = v },
            new ObsType { Code = "S1", Band = 1, Mark = h => h.start_S1, Get = o => o.S1, Set = (o, v) => o.S1 = v },
            new ObsType { Code = "C2", Band = 2, Mark = h => h.start_C2, Get = o => o.C2A, Set = (o, v) => o.C2A = v },
            new ObsType { Code = "P2", Band = 2, Mark = h => h.start_P2, Get = o => o.P2, Set = (o, v) => o.P2 = v },
            new ObsType { Code = "L2", Band = 2, Mark = h => h.start_L2, Get = o => o.L2, Set = (o, v) => o.L2 = v },
            new ObsType { Code = "D2", Band = 2, Mark = h => h.start_D2, Get = o => o.D2, Set = (o, v) => o.D2 = v },
            new ObsType { Code = "S2", Band = 2, Mark = h => h.start_S2, Get = o => o.S2, Set = (o, v) => o.S2 = v },
            new ObsType { Code = "C5", Band = 5, Mark = h => h.start_C5, Get = o => o.P5, Set = (o, v) => o.P5 = v },
            new ObsType { Code = "L5", Band = 5, Mark = h => h.start_L5, Get = o => o.L5, Set = (o, v) => o.L5 = v },
            new ObsType { Code = "D5", Band = 5, Mark = h => h.start_D5, Get = o => o.D5, Set = (o, v) => o.D5 = v },
            new ObsType { Code = "S5", Band = 5, Mark = h => h.start_S5, Get = o => o.S5, Set = (o, v) => o.S5 = v },
        };

        /// <summary>
        /// Writes the epochs as a RINEX 2.11 observation file with the types the header marks.
        /// </summary>
        public static void WriteRinexFile(string path, RinexHeader header, EpochObserv[] obs)
        {
            List<ObsType> types = new List<ObsType>();
            foreach (ObsType type in Types)
            {
                if (type.Mark(header) == 1)
                {
                    types.Add(type);
                }
            }
            StringBuilder sb = new StringBuilder();
            // Pads the text to 60 columns so the label starts at column 61, as RINEX header lines
            // require; longer text is not cut.
            Action<string, string> line = (text, label) => sb.Append(text.PadRight(60) + label + "\n");
            line("     2.11           OBSERVATION DATA    M (MIXED)", "RINEX VERSION / TYPE");
            line("BRANOVO".PadRight(40) + DateTime.UtcNow.ToString("yyyyMMdd HHmmss") + " UTC", "PGM / RUN BY / DATE");
            line(Path.GetFileNameWithoutExtension(path), "MARKER NAME");
            line("        0.0000        0.0000        0.0000", "APPROX POSITION XYZ");
            line("        0.0000        0.0000        0.0000", "ANTENNA: DELTA H/E/N");
            line("     1     1", "WAVELENGTH FACT L1/2");
            // Nine codes go on each line, and the i == 0 test writes one line even when no type is
            // selected. With 14 types, the first line holds the count and nine codes, and the
            // second holds six blanks and five codes.
            for (int i = 0; i == 0 || i < types.Count; i += 9)
            {
                string text = i == 0 ? types.Count.ToString().PadLeft(6) : "      ";
                for (int j = i; j < Math.Min(i + 9, types.Count); j++)
                {
                    text += types[j].Code.PadLeft(6);
                }
                line(text, "# / TYPES OF OBSERV");
            }
            if (obs.Length > 0)
            {
                // Taken from the first array element, not the earliest epoch, and written only
                // when there is one. datetime is the GPS-scale calendar, hence the GPS label.
                DateTime first = obs[0].EpochTime.datetime;
                line(string.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:0.0000000}     GPS", first.Year, first.Month,
                    first.Day, first.Hour, first.Minute, first.Second + first.Millisecond / 1000.0), "TIME OF FIRST OBS");
            }
            line("", "END OF HEADER");
            foreach (EpochObserv epoch in obs)
            {
                // names and sats are filled in step, GPS then GLONASS then BeiDou, so name j
                // labels record j. Only the first obsnum entries of each array count, and GPS PRN
                // 5 becomes G05.
                List<string> names = new List<string>();
                List<GpsObsev> sats = new List<GpsObsev>();
                for (int j = 0; j < epoch.Gps.obsnum; j++)
                {
                    names.Add("G" + epoch.Gps.GpsObsevN[j].Prn.ToString("00"));
                    sats.Add(epoch.Gps.GpsObsevN[j]);
                }
                for (int j = 0; j < epoch.Glo.obsnum; j++)
                {
                    names.Add("R" + epoch.Glo.GlonassObsevN[j].Prn.ToString("00"));
                    sats.Add(epoch.Glo.GlonassObsevN[j]);
                }
                for (int j = 0; j < epoch.Cmp.obsnum; j++)
                {
                    names.Add("C" + epoch.Cmp.CmpObsevN[j].Prn.ToString("00"));
                    sats.Add(epoch.Cmp.CmpObsevN[j]);
                }
                DateTime t = epoch.EpochTime.datetime;
                // The epoch line has a two-digit year, a flag that is always 0, then the satellite
                // count in three columns. Seconds of 7.5 are written as 7.5000000 right-aligned in
                // 11 columns.
                sb.Append(string.Format(CultureInfo.InvariantCulture, " {0:00} {1,2} {2,2} {3,2} {4,2}{5,11:0.0000000}  0{6,3}", t.Year % 100, t.Month,
                    t.Day, t.Hour, t.Minute, t.Second + t.Millisecond / 1000.0, names.Count));
                for (int j = 0; j < names.Count; j++)
                {
                    // After every 12 names, the list continues on a new line indented 32 columns,
                    // where the reader looks for it.
                    if (j > 0 && j % 12 == 0)
                    {
                        sb.Append("\n" + new string(' ', 32));
                    }
                    sb.Append(names[j]);
                }
                sb.Append("\n");
                foreach (GpsObsev sat in sats)
                {
                    string text = "";
                    for (int k = 0; k < types.Count; k++)
                    {
                        double v = types[k].Get(sat);
                        // Each value takes 14 columns with three decimals, plus two blank flag
                        // columns. A value of 0 stands for not observed and is written as 16
                        // blanks, which the reader reads back as 0.
                        text += v == 0 ? new string(' ', 16) : v.ToString("0.000", CultureInfo.InvariantCulture).PadLeft(14) + "  ";
                        // A line is closed after every fifth value and after the last. TrimEnd
                        // drops trailing blanks, so 7 types give lines of 5 and 2 values, and an
                        // all-zero line is written empty.
                        if (k % 5 == 4 || k == types.Count - 1)
                        {
                            sb.Append(text.TrimEnd() + "\n");
                            text = "";
                        }
                    }
                }
            }
            File.WriteAllText(path, sb.ToString());
        }
    }

    public static class RinexBuilder
    {
        public static void SaveRinexOfile(string fileName, RinexHeader header, EpochObserv[] epochs)
        {
            RinexUtility.WriteRinexFile(fileName, header, epochs);
        }
    }
}
