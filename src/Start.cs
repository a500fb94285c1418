/*
 * Command-line front end for the quality checker and the raw decoders. Main splits the arguments
 * into a command, value options and file names, checks that every input file exists, and then
 * hands off to one of four runs: a multi-format check over several files, a check driven by
 * navigation files, an epoch-by-epoch replay of one observation file, or the decoding of a raw
 * receiver log to a RINEX observation file. Threshold options reach the checker through its static
 * parameters, and its progress events are printed while a run lasts. Every run prints one line per
 * step and returns 0 when all steps succeed, 1 when any fails, and 2 for a usage error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GPSData;

namespace BRANOVO
{
    /// <summary>
    /// 控制台入口：qc、qc2、realtime、decode 命令，调用质检和解码的原有接口并输出结果
    /// </summary>
    public static class Start
    {
        const string Usage =
            "usage:\n" +
            "  qc FILE.yyO|STK_00.dat ... [-series] [options]\n" +
            "  qc2 FILE.yyO ... [-n NAV -g NAV -c NAV] [options]\n" +
            "  realtime FILE.yyO [-rate SEC] [options]\n" +
            "  decode binex|ubx8|ubx6|skytraq|csi|taidou RAW -o OUT.yyO\n" +
            "options: -sys GRC -dt SEC -freq G,C,R -mask DEG -mp1 M -mp2 M -mp3 M -ratio FRACTION -slip N -o DIR";

        /// <summary>
        /// Options that consume the next argument as their value. When one comes last with no
        /// value, it falls through to the unknown-or-incomplete error.
        /// </summary>
        static readonly string[] ValueOptions = { "-sys", "-dt", "-freq", "-mask", "-mp1", "-mp2", "-mp3", "-ratio", "-slip", "-o", "-rate", "-n", "-g", "-c" };
        /// <summary>
        /// Only these options make SetThresholds touch the checker's parameters.
        /// </summary>
        static readonly string[] Thresholds = { "-mask", "-mp1", "-mp2", "-mp3", "-ratio", "-slip" };

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            List<string> files = new List<string>();
            Dictionary<string, string> opt = new Dictionary<string, string>();
            // Index 0 holds the command, so parsing starts at 1. Options and file names may be
            // mixed in any order, and a repeated option keeps its last value.
            for (int i = 1; i < args.Length; i++)
            {
                if (Array.IndexOf(ValueOptions, args[i]) >= 0 && i + 1 < args.Length)
                {
                    opt[args[i]] = args[++i];
                }
                else if (args[i] == "-series")
                {
                    opt[args[i]] = "";
                }
                else if (args[i].StartsWith("-"))
                {
                    Console.WriteLine("unknown or incomplete option " + args[i] + "\n" + Usage);
                    return 2;
                }
                else
                {
                    files.Add(args[i]);
                }
            }
            bool decode = args[0] == "decode";
            // For decode the first file name is the format word, so two names are needed. For
            // example, "decode ubx8 log.bin" gives files {"ubx8", "log.bin"}.
            if (files.Count < (decode ? 2 : 1) || Array.IndexOf(new[] { "qc", "qc2", "realtime", "decode" }, args[0]) < 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            // The decode format word is left out here, so it is never checked as a file.
            List<string> inputs = files.GetRange(decode ? 1 : 0, files.Count - (decode ? 1 : 0));
            // Absent -n, -g and -c fall back to inputs[0], which the loop then checks anyway. As a
            // result, only navigation files named on the command line can fail the existence
            // check.
            inputs.AddRange(Array.ConvertAll(new[] { "-n", "-g", "-c" }, name => opt.ContainsKey(name) ? opt[name] : inputs[0]));
            foreach (string file in inputs)
            {
                if (!File.Exists(file))
                {
                    Console.WriteLine("file not found: " + file);
                    return 1;
                }
            }
            // The handler is static and stays attached only for the run; the finally block removes
            // it even when a run throws.
            BRANOVOCore.BranovoProcess += Progress;
            try
            {
                // With decode, -o names the output file rather than a directory, so reports go to
                // the current directory.
                string dir = opt.ContainsKey("-o") && !decode ? opt["-o"] : ".";
                Directory.CreateDirectory(dir);
                switch (args[0])
                {
                    case "qc":
                        return Qc(files, opt, dir);
                    case "qc2":
                        return Qc2(files, opt, dir);
                    case "realtime":
                        return Realtime(files[0], opt, dir);
                    // Only decode can reach here, because the command was validated earlier.
                    // Without -o, "log.bin" is written to "log.obs".
                    default:
                        return Decode(files[0], files[1], opt.ContainsKey("-o") ? opt["-o"] : Path.ChangeExtension(files[1], ".obs"));
                }
            }
            finally
            {
                BRANOVOCore.BranovoProcess -= Progress;
            }
        }

        static void Progress(object sender, CustomEventArgs e)
        {
            Console.WriteLine("step " + e.currentStep + "/" + e.totalStep + " " + e.info);
        }

        static double Number(Dictionary<string, string> opt, string name, double value)
        {
            // Parses with the invariant culture, so "0.5" means one half on every machine. A value
            // that is not a number makes double.Parse throw out of Main.
            return opt.ContainsKey(name) ? double.Parse(opt[name], CultureInfo.InvariantCulture) : value;
        }

        /// <summary>
        /// -sys letters G, R, C to the GPS, GLONASS, BeiDou, Galileo flags.
        /// </summary>
        static int[] Systems(Dictionary<string, string> opt)
        {
            // Letters are matched case-insensitively and in any order, so "-sys cg" gives {1, 0,
            // 1, 0}. The fourth flag is always 0.
            string sys = opt.ContainsKey("-sys") ? opt["-sys"].ToUpperInvariant() : "GRC";
            return new int[] { sys.Contains("G") ? 1 : 0, sys.Contains("R") ? 1 : 0, sys.Contains("C") ? 1 : 0, 0 };
        }

        /// <summary>
        /// Hands the threshold options to the checker; absent ones keep their current values.
        /// </summary>
        static void SetThresholds(Dictionary<string, string> opt, bool qc2)
        {
            // Without any threshold option the checker keeps whatever parameters it already holds.
            if (!Array.Exists(Thresholds, opt.ContainsKey))
            {
                return;
            }
            double mask = Number(opt, "-mask", Param.degElevationMask), mp1 = Number(opt, "-mp1", Param.maxMp1Rms);
            double mp2 = Number(opt, "-mp2", Param.maxMp2Rms), ratio = Number(opt, "-ratio", Param.dataComThreshold);
            if (qc2)
            {
                // The qc2 checker takes -slip as given. The cast truncates, so 2.7 becomes 2.
                BRANOVOCore.SetParam(mask, mp1, mp2, ratio, (int)Number(opt, "-slip", Param.slipThreshold));
            }
            else
            {
                // SetParam2 receives the slip option directly, but its default is rebuilt as 1000
                // / Param.slipThreshold, rounded. If Param.slipThreshold held 5, the default
                // passed would be 200.
                BRANOVOCore.SetParam2(mask, mp1, mp2, Number(opt, "-mp3", Param.maxMp3Rms), ratio,
                    (int)Number(opt, "-slip", Math.Round(1000.0 / Param.slipThreshold)));
            }
        }

        static int Report(string what, int rc, SFileData sData)
        {
            // Prints the return code and, when there is one, the checker's error message.
            Console.WriteLine(what + ": " + rc + (sData != null && !string.IsNullOrEmpty(sData.errMsg) ? " " + sData.errMsg : ""));
            // Only a code of 1 counts as success; callers OR the results together, so one failing
            // step makes the exit code 1.
            return rc == 1 ? 0 : 1;
        }

        static int Qc(List<string> files, Dictionary<string, string> opt, string dir)
        {
            int[] sysMark = Systems(opt);
            SetThresholds(opt, false);
            // -freq must list three comma-separated integers, since freq[0..2] are read. Without
            // -freq, zeros are passed together with the flag that asks the checker to work out the
            // bands itself.
            int[] freq = Array.ConvertAll((opt.ContainsKey("-freq") ? opt["-freq"] : "0,0,0").Split(','), int.Parse);
            List<SFileData> results = new List<SFileData>();
            int exit = 0;
            foreach (string file in files)
            {
                SFileData sData;
                int rc = BRANOVOCore.ExternalTriQCMultiFormat(file, out sData, sysMark, Number(opt, "-dt", 1),
                    !opt.ContainsKey("-freq"), freq[0], freq[1], freq[2]);
                // A failed file still adds its result, so the summaries below cover every input.
                exit |= Report(file, rc, sData);
                results.Add(sData);
                // Series are written both on success and on code -6. They come from GnssIonMp's
                // static lists, which are read straight after this file's check and before the
                // next file is checked.
                if (opt.ContainsKey("-series") && (rc == 1 || rc == -6))
                {
                    string name = Path.Combine(dir, Path.GetFileName(file));
                    FileOperation.writeIonFile(name + ".ion", name + ".iod", GnssIonMp.ionAllSvs);
                    foreach (List<IonData> ion in GnssIonMp.ionAllSvs)
                    {
                        // Each per-satellite list names its file by the prn of its first entry, so
                        // an empty list would throw here.
                        FileOperation.writeIonAbFile(name + "." + ion[0].prn + ".ionab", ion);
                    }
                    FileOperation.writeMPFile(name + ".mp1", name + ".mp2", GnssIonMp.mpDataAllSvs);
                }
            }
            // The three writers run even if some checks failed; each adds its own result line.
            exit |= Report("summary", BRANOVOCore.WriteTriSFile(Path.Combine(dir, "qc.S"), results), null);
            exit |= Report("html report", BRANOVOCore.WriteTriHtmlReport(Path.Combine(dir, "qc.html"), results), null);
            exit |= Report("S files", BRANOVOCore.WriteMultiSFile(dir, results), null);
            return exit;
        }

        /// <summary>
        /// A navigation file named by an option, else the one beside the observation file, else none.
        /// </summary>
        static string Nav(Dictionary<string, string> opt, string name, string obsFile, string letter)
        {
            // Replaces the last character of the observation path, so "SITE1310.16O" with letter
            // "N" gives "SITE1310.16N".
            string beside = obsFile.Substring(0, obsFile.Length - 1) + letter;
            return opt.ContainsKey(name) ? opt[name] : File.Exists(beside) ? beside : "";
        }

        static int Qc2(List<string> files, Dictionary<string, string> opt, string dir)
        {
            int[] sysMark = Systems(opt);
            SetThresholds(opt, true);
            BatchProcessFiles batch = new BatchProcessFiles();
            foreach (string file in files)
            {
                batch.fileN.Add(new OneFile { obsFile = file, gpsNavFile = Nav(opt, "-n", file, "N"), gloNavFile = Nav(opt, "-g", file, "G"), cmpNavFile = Nav(opt, "-c", file, "C") });
            }
            int exit = 0;
            List<SFileData> results = new List<SFileData>();
            foreach (OneFile one in batch.fileN)
            {
                // The result is written straight into the OneFile entry, so batch.fileN and
                // results refer to the same SFileData.
                int rc = BRANOVOCore.ExternalQC(one.obsFile, new[] { one.gpsNavFile, one.gloNavFile, one.cmpNavFile }, out one.sData, sysMark, Number(opt, "-dt", 1));
                exit |= Report(one.obsFile, rc, one.sData);
                results.Add(one.sData);
            }
            string sPath = Path.Combine(dir, "qc2.S"), htmlPath = Path.Combine(dir, "qc2.html");
            // A single file uses the single-result writers, and several files use the list
            // overloads.
            if (results.Count == 1)
            {
                exit |= Report("summary", BRANOVOCore.WriteSFile(sPath, results[0]), null);
                exit |= Report("html report", BRANOVOCore.WriteHtmlReport(htmlPath, results[0]), null);
            }
            else
            {
                exit |= Report("summary", BRANOVOCore.WriteSFile(sPath, results), null);
                exit |= Report("html report", BRANOVOCore.WriteHtmlReport(htmlPath, results), null);
            }
            return exit;
        }

        static int Realtime(string file, Dictionary<string, string> opt, string dir)
        {
            List<EpochObserv> obs = new List<EpochObserv>();
            int frequencyNum = 0;
            FileOperation.readGnssOFile(file, ref obs, ref frequencyNum);
            List<NavData> gpsNav = new List<NavData>();
            List<GLONav> gloNav = new List<GLONav>();
            List<CMPNav> cmpNav = new List<CMPNav>();
            NFileHeader header = new NFileHeader();
            double leapSeconds = 0;
            string navFile = Nav(opt, "-n", file, "N"), gloFile = Nav(opt, "-g", file, "G"), cmpFile = Nav(opt, "-c", file, "C");
            // An empty path means no navigation file of that system was found, so its list stays
            // empty.
            if (navFile != "")
            {
                FileOperation.Load_NFile(navFile, ref gpsNav, ref header);
            }
            if (gloFile != "")
            {
                FileOperation.Load_GFile(gloFile, ref gloNav, ref leapSeconds);
            }
            if (cmpFile != "")
            {
                FileOperation.Load_CFile(cmpFile, ref cmpNav, ref header);
            }
            // The checker reads ephemerides from these static lists, so they must be filled before
            // the epoch loop. Galileo is given an empty list.
            Satellite.broadcastEphemeris = gpsNav;
            GloSatellite.EphemerisLists = gloNav;
            CmpSatellite.broadcastEphemeris = cmpNav;
            GalSatellite.BrdcEphemeris = new List<GALNav>();
            if (obs.Count == 0)
            {
                Console.WriteLine("no epochs in " + file);
                return 1;
            }

            int nfgps, nfcmp, nfglo;
            // A throwaway instance with zero bands reads the band counts from the first epoch, and
            // those counts size the real checker.
            new Real_TimeQC(0, 0, 0).DetectFrequencyNum(obs[0], out nfgps, out nfcmp, out nfglo);
            Real_TimeQC qc = new Real_TimeQC(nfgps, nfcmp, nfglo);
            SetThresholds(opt, false);
            int[] sysMark = Systems(opt);
            short[] usedSystem = Array.ConvertAll(sysMark, s => (short)s);
            // Without -rate, the interval comes from the observations.
            double rate = Number(opt, "-rate", General.GetDt(obs));
            SFileData[] results = null;
            // Epochs are fed in file order; each call prints that epoch's status flags, one per
            // system.
            foreach (EpochObserv epoch in obs)
            {
                int[] ckstatus = new int[sysMark.Length];
                results = qc.BeginQulityCheck(ref ckstatus, epoch, usedSystem, rate);
                Console.WriteLine(epoch.EpochTime.datetime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " status " + string.Join(" ", ckstatus));
            }
            List<SFileData> list = new List<SFileData>();
            int exit = 0;
            // results holds what the call for the last epoch returned.
            for (int i = 0; i < results.Length; i++)
            {
                // sysMark[3] is always 0, so i stays within 0 to 2 and "GRC"[i] is always a valid
                // letter.
                if (results[i] != null && sysMark[i] == 1)
                {
                    results[i].inputOFile = file;
                    // Empty paths remain as gaps, so with only a GPS file this becomes "x.16N;;".
                    results[i].inputNFile = string.Join(";", navFile, gloFile, cmpFile);
                    list.Add(results[i]);
                    // The checker's own error code is reported, where 1 again means a pass.
                    exit |= Report("GRC"[i] + " result", results[i].errCode, results[i]);
                }
            }
            exit |= Report("summary", BRANOVOCore.WriteTriSFile(Path.Combine(dir, "realtime.S"), list), null);
            return exit | Report("html report", BRANOVOCore.WriteTriHtmlReport(Path.Combine(dir, "realtime.html"), list), null);
        }

        static int Decode(string format, string rawFile, string outFile)
        {
            // Each array starts empty and is replaced only when the decoder's matching finished
            // flag is set, so a stream lacking a message type leaves that array empty.
            EpochObserv[] epochs = new EpochObserv[0];
            NavData[] gps = new NavData[0];
            GLONav[] glo = new GLONav[0];
            CMPNav[] cmp = new CMPNav[0];
            switch (format)
            {
                case "binex":
                    BinexDecoder binex = new BinexDecoder();
                    foreach (byte b in binex.ReadBytes(rawFile))
                    {
                        binex.ParseByte(b);
                    }
                    epochs = binex._bIs_3001Finished ? binex.GetGNSSEpochdatas() : epochs;
                    gps = binex._bIs_30031Finished ? binex.GetGPSNdatas() : gps;
                    glo = binex._bIs_30032Finished ? binex.GetGLONdatas() : glo;
                    cmp = binex._bIs_30033Finished ? binex.GetCMPNdatas() : cmp;
                    break;
                case "ubx8":
                    UBlox8TDecoder ubx8 = new UBlox8TDecoder();
                    foreach (byte b in ubx8.ReadBytes(rawFile))
                    {
                        ubx8.ParseByte(b);
                    }
                    epochs = ubx8._bIs_3001Finished ? ubx8.GetGNSSEpochdatas() : epochs;
                    gps = ubx8._bIs_30031Finished ? ubx8.GetGPSNdatas() : gps;
                    glo = ubx8._bIs_30032Finished ? ubx8.GetGLONdatas() : glo;
                    cmp = ubx8._bIs_30033Finished ? ubx8.GetCMPNdatas() : cmp;
                    break;
                case "ubx6":
                    UBlox6TDecoder ubx6 = new UBlox6TDecoder();
                    // This decoder is driven through DecodeStream, one byte per call at offset i.
                    // Like csi, it fills no BeiDou ephemerides.
                    byte[] data = ubx6.ReadBytes(rawFile);
                    for (int i = 0; i < data.Length; i++)
                    {
                        ubx6.DecodeStream(data, i, 1);
                    }
                    epochs = ubx6._bIs_1004Finished ? ubx6.GetGNSSEpochdatas() : epochs;
                    gps = ubx6._bIs_1019Finished ? ubx6.GetGPSNdatas() : gps;
                    glo = ubx6._bIs_1020Finished ? ubx6.GetGLONdatas() : glo;
                    break;
                case "skytraq":
                    SkyTraDecoder sky = new SkyTraDecoder();
                    foreach (byte b in sky.ReadBytes(rawFile))
                    {
                        sky.ParseByte(b);
                    }
                    epochs = sky._bIs_3001Finished ? sky.GetGNSSEpochdatas() : epochs;
                    gps = sky._bIs_30031Finished ? sky.GetGPSNdatas() : gps;
                    glo = sky._bIs_30032Finished ? sky.GetGLONdatas() : glo;
                    cmp = sky._bIs_30033Finished ? sky.GetCMPNdatas() : cmp;
                    break;
                case "csi":
                    CSIDecode2 csi = new CSIDecode2();
                    foreach (byte b in File.ReadAllBytes(rawFile))
                    {
                        csi.ParseByte(b);
                    }
                    epochs = csi._bIs_1004Finished ? csi.GetGNSSEpochdatas() : epochs;
                    gps = csi._bIs_1019Finished ? csi.GetGPSNdatas() : gps;
                    glo = csi._bIs_1020Finished ? csi.GetGLONdatas() : glo;
                    break;
                case "taidou":
                    TaidouDecoder taidou = new TaidouDecoder();
                    foreach (byte b in taidou.ReadBytes(rawFile))
                    {
                        taidou.ParseByte(b);
                    }
                    epochs = taidou._bIs_3001Finished ? taidou.GetGNSSEpochdatas() : epochs;
                    gps = taidou._bIs_30031Finished ? taidou.GetGPSNdatas() : gps;
                    glo = taidou._bIs_30032Finished ? taidou.GetGLONdatas() : glo;
                    cmp = taidou._bIs_30033Finished ? taidou.GetCMPNdatas() : cmp;
                    break;
                default:
                    Console.WriteLine("unknown format " + format + "\n" + Usage);
                    return 2;
            }
            // Ephemerides are only counted here; only the epochs are written.
            Console.WriteLine("epochs " + epochs.Length + ", GPS ephemerides " + gps.Length + ", GLONASS ephemerides " + glo.Length + ", BeiDou ephemerides " + cmp.Length);
            if (epochs.Length == 0)
            {
                Console.WriteLine("no epochs decoded, nothing written");
                return 1;
            }
            // Binex output gets a header declaring C, P, L, D and S on bands 1 and 2 and C, L, D
            // and S on band 5, and its save result is not checked. Every other format is written
            // with L1 data only, and 1 from that writer means success.
            if (format == "binex")
            {
                Code.RinexHeader header = new Code.RinexHeader();
                header.start_C1 = header.start_P1 = header.start_L1 = header.start_D1 = header.start_S1 = 1;
                header.start_C2 = header.start_P2 = header.start_L2 = header.start_D2 = header.start_S2 = 1;
                header.start_C5 = header.start_L5 = header.start_D5 = header.start_S5 = 1;
                FileOperation.SaveRinexOfile(outFile, header, epochs);
                return 0;
            }
            return FileOperation.WriteRinexOFile_L1Data(epochs, outFile) == 1 ? 0 : 1;
        }
    }
}
