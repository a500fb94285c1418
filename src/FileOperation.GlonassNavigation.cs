/*
 * Loads GLONASS ephemeris records from a text navigation file into the caller's list, in file
 * order. The header is read up to its end marker, taking a leap-second count on the way, and that
 * count is then stamped on every record. Each record is a first line with the slot number, epoch
 * and three values, followed by three lines of four fixed-width numbers each, where exponents
 * written with D are turned into E.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using GPSData;

namespace BRANOVO
{
	public partial class FileOperation
	{
		/// <summary>
		/// Reads a GLONASS navigation file into listSat. Returns false and empties the list if
		/// anything outside a single record's parameter lines throws; a record whose parameter
		/// lines fail to parse is skipped and loading goes on. Numbers are read with a dot
		/// decimal separator whatever the culture.
		/// </summary>
		public static bool Load_GFile(string FILESTRING, ref List<GPSData.GLONav> listSat, ref double LeapSeconds)
		{
			try
			{
				string text = "";
				bool flag = false;
				using StreamReader streamReader = new StreamReader(FILESTRING);
				// The loop stops at the end marker or at end of stream; a file without the marker
				// is read to its end, so the result is true with an empty list.
				while (!flag)
				{
					text = streamReader.ReadLine();
					if (text == null)
					{
						break;
					}
					if (text.IndexOf("END OF HEADER") != -1)
					{
						flag = true;
					}
					else
					{
						int leapSeconds;
						// If the first six columns do not parse, LeapSeconds keeps the value the
						// caller passed in.
						if (text.IndexOf("LEAP SECONDS") != -1 && int.TryParse(text.Substring(0, 6), out leapSeconds))
						{
							LeapSeconds = leapSeconds;
						}
					}
				}
				listSat.Clear();
				while (!streamReader.EndOfStream)
				{
					GLONav gLONav = new GLONav();
					gLONav.leapseconds = (int)LeapSeconds;
					text = streamReader.ReadLine();
					// A record starts only where the first two columns hold a number; lines that
					// do not parse, or are shorter, are passed over one at a time.
					if (text.Length >= 2 && int.TryParse(text.Substring(0, 2), out gLONav.prn))
					{
						// The epoch fields are parsed outside the inner try, so a malformed epoch
						// fails the whole load rather than skipping one record.
						int year = Convert.ToInt32(text.Substring(2, 3));
						// Two-digit years pivot at 80: 79 becomes 2079 and 80 becomes 1980.
						if (year < 80)
						{
							year += 2000;
						}
						else
						{
							year += 1900;
						}
						int month = Convert.ToInt32(text.Substring(5, 3));
						int day = Convert.ToInt32(text.Substring(8, 3));
						int hour = Convert.ToInt32(text.Substring(11, 3));
						int minute = Convert.ToInt32(text.Substring(14, 3));
						double second = Convert.ToDouble(text.Substring(17, 5), CultureInfo.InvariantCulture);
						GPSData.GPStime gpstime = new GPSData.GPStime(year, month, day, hour, minute, second);
						gLONav.referenceTime = gpstime;
						gLONav.Tb = Sysp2_Function.LeapTime2GPSTime(gpstime);
						try
						{
							// For example, "1.5D-04" becomes "1.5E-04", which parses to 0.00015.
							gLONav.TauN = Convert.ToDouble(text.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.GammaN = Convert.ToDouble(text.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.Tk = Convert.ToDouble(text.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							// If the stream has ended, text is null and Substring throws, so the
							// record is skipped. A line shorter than 79 characters is skipped the
							// same way.
							text = streamReader.ReadLine();
							gLONav.x = Convert.ToDouble(text.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.u = Convert.ToDouble(text.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.xls = Convert.ToDouble(text.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							// The cast truncates toward zero, so 1.9 becomes 1.
							gLONav.status = (int)Convert.ToDouble(text.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							text = streamReader.ReadLine();
							gLONav.y = Convert.ToDouble(text.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.v = Convert.ToDouble(text.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.yls = Convert.ToDouble(text.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.channel = (int)Convert.ToDouble(text.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							text = streamReader.ReadLine();
							gLONav.z = Convert.ToDouble(text.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.w = Convert.ToDouble(text.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.zls = Convert.ToDouble(text.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
							gLONav.rundays = (int)Convert.ToDouble(text.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
						}
						catch (Exception)
						{
							// Lines already read for this record stay consumed, so scanning for
							// the next record resumes after the line that failed.
							continue;
						}
						listSat.Add(gLONav);
					}
				}
				streamReader.Close();
				return true;
			}
			catch (Exception)
			{
				// LeapSeconds is left as it was set during the header and is not rolled back here.
				listSat.Clear();
				return false;
			}
		}
	}
}
