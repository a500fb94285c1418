using System;
using System.Collections.Generic;
using static BRANOVO.General;

namespace BRANOVO
{
    /// <summary>
    /// 该类用于统计测站各颗卫星的P1P2和L1L2数据。
    /// </summary>
    public partial class GnssIonMp
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static GnssIonMp()
        {
            // These three lists are static, so all users of GnssIonMp share one set of
            // per-satellite series for the whole process.
            floatMpList = new List<FloatMp>();
            // Each inner list holds one satellite's multipath series, and ionAllSvs below is laid
            // out the same way.
            mpDataAllSvs = new List<List<MpData>>();
            ionAllSvs = new List<List<IonData>>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool AlwaysTrue()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// The argument is typed object and cast on entry, so passing anything other than a
        /// List&lt;FloatMp&gt; throws InvalidCastException rather than returning a count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static int GetFloatMpCount(object list)
        {
            return((List<FloatMp>)list).Count;
        }

        /// <summary>
        /// RemoveAt shifts later items down by one, so a caller removing in a forward loop must not
        /// advance the index after a removal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void RemoveFloatMpAt(object list, int index)
        {
            ((List<FloatMp>)list).RemoveAt(index);
        }

        /// <summary>
        /// The clone keeps later edits to the copy from changing the caller's time object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object CloneTime(object time)
        {
            return((GPSData.GPStime)time).Clone();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double CallGetRelativeMp(double absoluteMp, double mean)
        {
            return GetRelativeMp(absoluteMp , mean);
        }

        /// <summary>
        /// Both arguments must be GPStime instances; the cast throws on any other type, and the
        /// order passed is the order IdentifyDataGap receives.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallIdentifyDataGap(object firstTime, object secondTime)
        {
            return IdentifyDataGap((GPSData.GPStime)firstTime , (GPSData.GPStime)secondTime);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallTestAboveElevation(double arcElevation)
        {
            return TestAboveElevation(arcElevation);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static int GetSvDataCount(object list)
        {
            return((List<SvData>)list).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallTestAboveElevationRealtime(double arcElevation)
        {
            return TestAboveElevationRealtime(arcElevation);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallIdentifyGpsSys(int prn)
        {
            return IdentifyGpsSys(prn);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallIdentifyGloSys(int prn)
        {
            return IdentifyGloSys(prn);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double CallGloAlpha(int channel)
        {
            return GLO_ALPHA(channel);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double CallGloWavelengthL1(int channel)
        {
            return GLO_WAVELENGTH_L1(channel);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double CallGloWavelengthL2(int channel)
        {
            return GLO_WAVELENGTH_L2(channel);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallIdentifyCmpSys(int prn)
        {
            return IdentifyCmpSys(prn);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool CallIdentifyGalSys(int prn)
        {
            return IdentifyGalSys(prn);
        }

        /// <summary>
        /// The result is firstTime minus secondTime as defined by the GPStime subtraction operator,
        /// so swapping the arguments flips the sign.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double SubtractTimes(object firstTime, object secondTime)
        {
            return ((GPSData.GPStime)firstTime - (GPSData.GPStime)secondTime);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double AbsValue(double a)
        {
            return Math.Abs(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double CallGetRelativeIon(double absoluteIon, double referenceIon)
        {
            return GetRelativeIon(absoluteIon , referenceIon);
        }

        /// <summary>
        /// Both arguments are cast to string, so a non-string object throws InvalidCastException; a
        /// null string is treated as empty by C# concatenation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object ConcatStrings(object first, object second)
        {
            return ((string) first + (string) second);
        }

        /// <summary>
        /// This forwards to max from the statically imported General class, not to Math.Max.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static double CallMax(double a1, double a2)
        {
            return max(a1 , a2);
        }
    }
}
