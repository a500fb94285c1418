/*
 * Forms per-satellite multipath and ionospheric observables from a pseudorange and carrier phases,
 * choosing a factor alpha and two phase scale factors by the PRN's system (GPS, GLONASS, Cmp or
 * Galileo). GetAbsoluteMp and GetSingleFreqAbsoluteMp give a code-minus-phase multipath value,
 * which GetRelativeMp offsets by a mean. GetIonIod runs the ionosphere path each epoch:
 * GetAbsoluteIon gives the absolute value, GetRelativeIon removes the arc's reference, and GetIod
 * turns the change since the previous epoch into a rate that flags a slip. The caller keeps
 * referenceIon and the previous epoch's time, relative ionosphere and IOD, and passes them back in
 * at the next epoch.
 */
using System;
namespace BRANOVO
{
    public partial class GnssIonMp
    {
        /// <summary>
        /// Absolute MP
        /// </summary>
        /// <param name="prn">PRN number</param>
        /// <param name="P">Pseudorange</param>
        /// <param name="L1">First carrier phase</param>
        /// <param name="L2">Second carrier phase</param>
        /// <param name="mark">Frequency combination (1, 2 or 3)</param>
        /// <param name="mp">Multipath</param>
        /// <returns></returns>
        public static int GetAbsoluteMp(int prn, double P, double L1, double L2, int mark, ref double mp)
        {
            // These stay zero when no branch below matches, for example GLONASS with mark 3, an
            // unrecognised PRN or a mark outside 1 to 3. The phase terms then vanish and mp
            // becomes P, or is left untouched if mark is not 1, 2 or 3.
            double alpha = 0.0;
            double b = 0.0;
            double bb = 0.0;
            if (IdentifyGpsSys(prn))
            {
                if (mark == 1 || mark == 2)
                {
                    alpha = Constant.galpha;
                    b = Constant.gl1;
                    bb = Constant.gl2;
                }
                else if (mark == 3)
                {
                    alpha = Constant.galpha2;
                    b = Constant.gl1;
                    bb = Constant.gl3;
                }
            }
            else if (IdentifyGloSys(prn))
            {
                // GLONASS factors come from the out value num, not from a constant. A channel
                // result other than 1 rejects the satellite with -1 before mp is written.
                int glo_prn = prn - Constant.PRN_GLONASS_START + 1;
                int num;
                int glo_channel = General.GLO_CHANNEL(glo_prn, out num);
                if (glo_channel != 1)
                {
                    return -1;
                }

                if (mark == 1 || mark == 2)
                {
                    alpha = General.GLO_ALPHA(num);
                    b = General.GLO_WAVELENGTH_L1(num);
                    bb = General.GLO_WAVELENGTH_L2(num);
                }
            }
            else if (IdentifyCmpSys(prn))
            {
                if (mark == 1 || mark == 2)
                {
                    alpha = Constant.balpha;
                    b = Constant.cl1;
                    bb = Constant.cl2;
                }
                else if (mark == 3)
                {
                    alpha = Constant.balpha2;
                    b = Constant.cl1;
                    bb = Constant.cl3;      //B3
                }
            }
            else if (IdentifyGalSys(prn))
            {
                if (mark == 1 || mark == 2)
                {
                    alpha = Constant.galileoalpha;
                    b = Constant.gal1;
                    bb = Constant.gal2;
                }
                else if (mark == 3)
                {
                    alpha = Constant.galileoalpha2;
                    b = Constant.gal1;
                    bb = Constant.gal3;
                }
            }

            // Mark 1 and marks 2 or 3 weight the phases differently. With alpha = 2, mark 1 gives
            // mp = P - 3*L1*b + 2*L2*bb, while marks 2 and 3 give mp = P - 4*L1*b + 3*L2*bb. In
            // both cases the two phase weights differ by exactly one.
            if (mark == 1)
            {
                mp = P - (1.0 + 2.0 / (alpha - 1.0)) * L1 * b + 2.0 / (alpha - 1.0) * L2 * bb;
            }
            else if (mark == 2 || mark == 3)
            {
                mp = P - 2.0 * alpha / (alpha - 1.0) * L1 * b + ((2.0 * alpha / (alpha - 1.0)) - 1.0) * L2 * bb;
            }

            return 1;
        }

        /// <summary>
        /// Single-frequency form: only the first scale factor is looked up, and the ionospheric
        /// term is supplied by the caller rather than derived from a second phase. GLONASS with a
        /// channel result other than 1 returns -1 and leaves mp unchanged.
        /// </summary>
        public static int GetSingleFreqAbsoluteMp(int prn, double P, double L1, double ionDelay, ref double mp)
        {
            double b = 0.0;
            if (IdentifyGpsSys(prn))
            {
                b = Constant.gl1;
            }
            else if (IdentifyGloSys(prn))
            {
                int glo_prn = prn - Constant.PRN_GLONASS_START + 1;
                int num;
                int glo_channel = General.GLO_CHANNEL(glo_prn, out num);
                if (glo_channel != 1)
                {
                    return -1;
                }

                b = General.GLO_WAVELENGTH_L1(num);
            }
            else if (IdentifyCmpSys(prn))
            {
                b = Constant.cl1;
            }
            else if (IdentifyGalSys(prn))
            {
                b = Constant.gal1;
            }
            // Single-frequency multipath subtracts the phase range and twice the supplied
            // ionospheric delay. Other systems are left with b = 0.
            mp = P - L1 * b - 2.0 * ionDelay;

            return 1;
        }

        /// <summary>
        /// Removes an arc mean from an absolute multipath value, so a constant bias drops out and
        /// only the varying part remains.
        /// </summary>
        public static double GetRelativeMp(double absoluteMp, double mean)
        {
            return absoluteMp - mean;
        }

        /// <summary>
        /// Differences the two scaled phases and multiplies by alpha/(alpha-1). With alpha = 2,
        /// L2*freqB = 10.3 and L1*lc_range = 10.0, the result is 2*0.3/1 = 0.6. An unrecognised PRN
        /// leaves every factor at zero, so the result is zero.
        /// </summary>
        public static int GetAbsoluteIon(int prn, double L2, double L1, ref double absoluteIon)
        {
            double alpha = 0.0;
            double freqB = 0.0;
            double lc_range = 0.0;
            if (IdentifyGpsSys(prn))
            {
                alpha = Constant.galpha;
                lc_range = Constant.gl1;
                freqB = Constant.gl2;
            }
            else if (IdentifyGloSys(prn))
            {
                int glo_prn = prn - Constant.PRN_GLONASS_START + 1;
                int num;
                int glo_channel = General.GLO_CHANNEL(glo_prn, out num);
                if (glo_channel != 1)
                {
                    return -1;
                }

                alpha = General.GLO_ALPHA(num);
                lc_range = General.GLO_WAVELENGTH_L1(num);
                freqB = General.GLO_WAVELENGTH_L2(num);
            }
            else if (IdentifyCmpSys(prn))
            {
                alpha = Constant.balpha;
                lc_range = Constant.cl1;
                freqB = Constant.cl2;
            }
            else if (IdentifyGalSys(prn))
            {
                alpha = Constant.galileoalpha;
                lc_range = Constant.gal1;
                freqB = Constant.gal2;
            }

            absoluteIon = alpha * (L2 * freqB - L1 * lc_range) / (alpha - 1.0);
            return 1;
        }

        /// <summary>
        /// Offsets the absolute ionosphere by the reference held for the current arc, so each arc
        /// starts near zero.
        /// </summary>
        public static double GetRelativeIon(double absoluteIon, double referenceIon)
        {
            return absoluteIon - referenceIon;
        }

        /// <summary>
        /// The rate is the change in relative ionosphere divided by the epoch difference. For
        /// example, 0.5 and 0.2 thirty seconds apart give iod = 0.01, and a slip is flagged only if
        /// that magnitude exceeds Param.iodThreshold. Equal times return -1 with iod 0 and no slip.
        /// </summary>
        public static int GetIod(double relativeIon1, GPSData.GPStime t1, double relativeIon0, GPSData.GPStime t0, out double iod, out bool iodSlip)
        {
            iodSlip = false;
            iod = 0;
            if ((t1 - t0) != 0)
            {
                iod = (relativeIon1 - relativeIon0) / (t1 - t0);
                // The IOD is in metres per second, the unit of Param.iodThreshold.
                if (Math.Abs(iod) > Param.iodThreshold)
                {
                    iodSlip = true;
                }
            }
            else
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Relative ionosphere and IOD of the current epoch
        /// </summary>
        /// <param name="L1"></param>
        /// <param name="L2"></param>
        /// <param name="epochTime"></param>
        /// <param name="arcEle"></param>
        /// <param name="initialMark"></param>
        /// <param name="referenceIon"></param>
        /// <param name="preEpochTime"></param>
        /// <param name="preRelativeIon"></param>
        /// <param name="preIod"></param>
        /// <param name="prn"></param>
        /// <param name="sData"></param>
        /// <param name="ionData"></param>
        /// <returns></returns>
        public static int GetIonIod(double L1, double L2, GPSData.GPStime epochTime, double arcEle, int initialMark, ref double referenceIon, GPSData.GPStime preEpochTime, double preRelativeIon, double preIod,
                int prn, ref SFileData sData, ref IonData ionData)
        {
            double ionoRange = 0.0;
            // A new GPStime is built from the week and second, so ionData carries its own time
            // value for the next call's preEpochTime.
            ionData.epochTime = new GPSData.GPStime(epochTime.Week, epochTime.Second);

            // Absolute Ionosphere.
            int val = GetAbsoluteIon(prn, L2, L1, ref ionoRange);
            // Returning before any other ionData field is set leaves prn, absoluteIon and the
            // strings as they were.
            if (-1 == val)
            {
                return -1;
            }

            ionData.absoluteIon = ionoRange;
            ionData.prn = prn;

            // The first epoch, or a data gap, starts a new arc. The reference is reset to the
            // current absolute value, so the relative ionosphere is 0 and there is no previous
            // value to compute a rate from.
            if (initialMark == 1 || IdentifyDataGap(ionData.epochTime, preEpochTime))
            {
                referenceIon = ionoRange;
                ionData.relativeIon = ionoRange - referenceIon;
                ionData.iod = 0.0;
                ionData.reIonStr = "N/A";
                ionData.iodStr = "N/A";
                ionData.iodSlip = false;
                return 1;
            }

            double relativeIono = GetRelativeIon(ionoRange, referenceIon);
            string reIonStr = relativeIono.ToString();
            double iod;
            bool iodSlip;
            // If the two epochs coincide, GetIod leaves iod at 0 and reports no slip, and the code
            // below treats that as a normal epoch.
            GetIod(relativeIono, ionData.epochTime, preRelativeIon, preEpochTime, out iod, out iodSlip);
            // The string shows the rate times 60. For example, an iod of 0.01 is printed as 0.6.
            string iodStr = (iod * 60.0).ToString();
            if (iodSlip)
            {
                // On a slip, the previous relative ionosphere and IOD are held. The reference is
                // then shifted so that ionoRange minus referenceIon equals the held value, and the
                // next epoch continues from it instead of from the jump. A trailing "#" marks held
                // values in the output strings.
                relativeIono = preRelativeIon;
                iod = preIod;
                referenceIon = ionoRange - relativeIono;
                reIonStr = relativeIono.ToString() + "#";
                iodStr = (iod * 60.0).ToString() + "#";
                // Slips are counted separately above and below the elevation test on arcEle. Only
                // slips above it also increment every svData entry whose prn matches.
                if (General.TestAboveElevation(arcEle))
                {
                    sData.numOfIodSlipAboveEM++;
                    foreach (SvData sv in sData.svData.FindAll(sv => sv.prn == prn))
                    {
                        sv.numOfIodSlipAboveEM++;
                    }
                }
                else
                {
                    sData.numOfIodSlipBelowEM++;
                }
            }

            // These assignments run for both slip and non-slip epochs, so ionData always ends up
            // with the values the caller should pass back as preRelativeIon and preIod.
            ionData.relativeIon = relativeIono;
            ionData.reIonStr = reIonStr;
            ionData.iod = iod;
            ionData.iodStr = iodStr;
            ionData.iodSlip = iodSlip;

            return 1;
        }
    }
}
