/*
 * Builds one HTML report as a single string from a list of per-file observation-check results and
 * returns it to the caller. The document header goes in once before the first entry, and the
 * closing tags once after the last. Each entry adds a title with the current time and a file and
 * status block. Entries not flagged abNormal also get tables for basic info, overall data quality,
 * cycle slips and multipath RMS, plus per-satellite detail tables when Param.showExtendInfo is
 * set. Labels come from the project's resource strings, colour limits from Param, and satellite
 * system names from IdentifySatSys together with the Constant PRN start values.
 */
namespace BRANOVO
{
    using System;
    using System.Collections.Generic;

    public partial class FileOperation
    {
        /// <summary>
        /// Walks listSData in order and concatenates into one string. The first entry triggers the
        /// header and the last triggers the closing tags. On an empty list the loop never runs, so
        /// the result is the empty string from the first assignment. A one-element list gets both
        /// header and closing tags in the same pass. Times and numbers use DateTime.ToString and
        /// default ToString, so their format follows the current culture.
        /// </summary>
        public static string writeHtmlReportFile(List<SFileData> listSData)
        {
            // Accumulates across every loop pass and is only returned at the end, so each entry's
            // sections must be appended in the order they should appear.
            string html = "";
            // The four header pieces are combined only when j is 0, so their order in that
            // concatenation sets the page head.
            string head = "<!DOCTYPE html><html lang=\"en\"><head>";
            string headStyle = "<style type=\"text/css\">body,div,p,table{font-family:Monaco;font-size:14px;}.report ";
            string headStyleEnd = "\r\n                        report caption{text-align:left;margin-bottom:15px;margin-top:20px;}.report{table-layout:fixed;border-collapse:collapse;}</style>";
            string bodyStart = "\r\n                        </head><body><div id=\"content\">";
            // count is read once before the loop, and the last-entry test near the end compares j
            // against this value.
            for (int count = listSData.Count, j = 0; j < count; j++)
            {
                SFileData data = listSData[j];
                string strHTMLTitle = BRANOVO.Properties.Resources.strHTMLTitle;
                string strHTMLTitleFont = BRANOVO.Properties.Resources.strHTMLTitleFont;
                string strHTMLSubTitle = BRANOVO.Properties.Resources.strHTMLSubTitle;
                // Taken fresh for each entry, so entries in one report can carry slightly
                // different build times.
                string now = DateTime.Now.ToString();
                string titleHtml = "<!DOCTYPE html><html lang=\"en\"><head><meta charset=utf-8 /><title>" + strHTMLTitle + " " + strHTMLTitleFont + "</title>" + strHTMLSubTitle + now + "</title>\r\n                        </head><body><div id=\"content\">";
                string strMeasInput = BRANOVO.Properties.Resources.strMeasInput;
                string strOFile = BRANOVO.Properties.Resources.strOFile;
                string strNFile = BRANOVO.Properties.Resources.strNFile;
                string inputOFile = data.inputOFile;
                string inputNFile = data.inputNFile;
                string strGenerationState = BRANOVO.Properties.Resources.strReportFileGenerationState;
                string errorText = "";
                string strOk = BRANOVO.Properties.Resources.strOk;
                // An errCode of exactly 1 is read as success. Any other value, including 0 or
                // negative, shows errMsg and swaps the OK label for the error label.
                if (data.errCode != 1)
                {
                    errorText = data.errMsg;
                    strOk = BRANOVO.Properties.Resources.strError;
                }
                else
                {
                    errorText = BRANOVO.Properties.Resources.strNoError;
                }
                // Built for every entry, abnormal or not, so the file names and status always
                // appear even when no statistics follow.
                string fileInfoHtml = "<table style=\"display:block;float:left;padding-left:15px\">" + strMeasInput + "<label style=\"display:block;float:left; \">" + strOFile + inputOFile + "</label><label style=\"display:block;float:left; \">" + strNFile + inputNFile + "</label><label style=\"display:block;float:left; \">" + strGenerationState + strOk + "\";>" + errorText + "</label>";
                // All five sections start empty, so an abNormal entry adds nothing for them when
                // they are concatenated after this block.
                string basicInfoHtml = "";
                string qualityHtml = "";
                string slipHtml = "";
                string multipathHtml = "";
                string detailHtml = "";
                // abNormal entries skip every statistic below, and with it the trailing row close
                // that ends this branch.
                if (!data.abNormal)
                {
                    basicInfoHtml = "<table style=\"display:block;float:left;padding-left:15px\">" + BRANOVO.Properties.Resources.strBasicInfo + "</table>";
                    string strStartEpoch = BRANOVO.Properties.Resources.strStartEpoch;
                    // The same local is reused for the end epoch, so each text must be taken
                    // before it is overwritten.
                    DateTime datetime = data.startEpoch.datetime;
                    string startEpochText = datetime.ToString();
                    string strEndEpoch = BRANOVO.Properties.Resources.strEndEpoch;
                    datetime = data.endEpoch.datetime;
                    string endEpochText = datetime.ToString();
                    string strDatumInterval = BRANOVO.Properties.Resources.strDatumInterval;
                    // The span counts weeks and seconds. Example: start 3600 and end 90000 of the
                    // same week give 86400 / 3600 = 24.0 hours. Math.Abs keeps the value positive
                    // when end is below start.
                    string intervalText = (Math.Abs(data.endEpoch - data.startEpoch) / 3600.0).ToString("0.0") + " " + BRANOVO.Properties.Resources.strHour;
                    // The week text is the start epoch's week number, then the day from
                    // GetDayofWeek placed between the two day-of-week resource strings.
                    string strWeek = BRANOVO.Properties.Resources.strWeek;
                    string weekText = data.startEpoch.Week.ToString() + "  " + BRANOVO.Properties.Resources.strDayofWeek + data.startEpoch.GetDayofWeek().ToString() + BRANOVO.Properties.Resources.strDayofWeek2;
                    string strFileRTLength = BRANOVO.Properties.Resources.strFileRTLength;
                    // data.dt is concatenated with its default formatting, followed by the seconds
                    // label.
                    string fileLengthText = data.dt + " " + BRANOVO.Properties.Resources.strSecond;
                    string strNumOfSvsWithObs = BRANOVO.Properties.Resources.strNumOfSvsWithObs;
                    string numOfSvsText = data.numOfSvsWithObs.ToString();
                    string strSvsWithNoObservation = BRANOVO.Properties.Resources.strSvsWithNoObservation;
                    string svsWithNoObsText = "";
                    // Each listed PRN is turned into a system name plus a number within that
                    // system. IdentifySatSys fills satSystem through ref. Values 0, 1 and 2 pick
                    // the GPS, GLONASS and BDS names and start constants. Any other value leaves
                    // an empty name and offset 0, so the raw PRN prints.
                    for (int i = 0; i < data.listOfSvWithNoObs.Count; i++)
                    {
                        // The initial 0 is what gets read if the call leaves it untouched, and 0
                        // selects the GPS branch.
                        int satSystem = 0;
                        IdentifySatSys(data.listOfSvWithNoObs[i], ref satSystem);
                        string systemName = "";
                        int prnOffset = 0;
                        if (satSystem == 0)
                        {
                            systemName = BRANOVO.Properties.Resources.strSystemGPS;
                            // The offset is start minus one, so a PRN equal to the system's start
                            // constant prints as 01. For example, with a start of S, PRN S+2
                            // prints 03.
                            prnOffset = Constant.PRN_GPS_START - 1;
                        }
                        else if (satSystem == 1)
                        {
                            systemName = BRANOVO.Properties.Resources.strSystemGLO;
                            prnOffset = Constant.PRN_GLONASS_START - 1;
                        }
                        else if (satSystem == 2)
                        {
                            systemName = BRANOVO.Properties.Resources.strSystemBDS;
                            prnOffset = Constant.PRN_COMPASS_START - 1;
                        }
                        // "00" pads to two digits but does not cut longer numbers. Each entry ends
                        // with a space, so the text keeps a trailing space.
                        svsWithNoObsText = svsWithNoObsText + systemName + (data.listOfSvWithNoObs[i] - prnOffset).ToString("00") + " ";
                    }
                    // Cells go in a fixed order: start, end, interval, week, file length,
                    // satellites with observations, satellites without. Each resource label is
                    // followed by its value cell.
                    basicInfoHtml = basicInfoHtml + "<tr>" + strStartEpoch + "<td>" + startEpochText + "</td>" + strEndEpoch + "<td>" + endEpochText + "</td>" + strDatumInterval + "<td>" + intervalText + "</td>" + strWeek + "<td>" + weekText + "</td>" + strFileRTLength + "<td>" + fileLengthText + "</td>" + strNumOfSvsWithObs + "<td>" + numOfSvsText + "</td>" + strSvsWithNoObservation + "<td>" + svsWithNoObsText + "</td></tr>";
                    qualityHtml = "<table style=\"display:block;float:left;padding-left:15px\">" + BRANOVO.Properties.Resources.strOverAllDatumQuality + "</table>";
                    string strTheoreticalComplete = BRANOVO.Properties.Resources.strTheoreticalComplete;
                    string possObsEpochText = data.numOfPossObsEpoch.ToString();
                    string strActualComplete = BRANOVO.Properties.Resources.strActualComplete;
                    string completeObsEpochText = data.numOfCompleteObsEpoch.ToString();
                    // Each above-mask label gets the elevation mask in degrees appended, followed
                    // by "°/".
                    string strActualCompleteAbove = BRANOVO.Properties.Resources.strActualCompleteAbove + data.degElevationMask.ToString() + "°/";
                    string possObsAboveText = data.numOfPossObsAboveEM.ToString();
                    string strTheoreticalCompleteAbove = BRANOVO.Properties.Resources.strTheoreticalCompleteAbove + data.degElevationMask.ToString() + "°/";
                    string completeObsAboveText = data.numOfCompleteObsAboveEM.ToString();
                    string strMissedNumAbove = BRANOVO.Properties.Resources.strMissedNumAbove + data.degElevationMask.ToString() + "°/";
                    string missedObsAboveText = data.numOfMissedObsAboveEM.ToString();
                    string strDelObsAbove = BRANOVO.Properties.Resources.strdelObsAbove + data.degElevationMask.ToString() + "°/";
                    string delObsAboveText = data.numOfDelObsAboveEM.ToString();
                    string strDataUseRatio = BRANOVO.Properties.Resources.strDataUseRatio;
                    // Adding 0.5 and then truncating with the int cast rounds half up, so 94.6
                    // becomes 95.1 and shows 95%.
                    string dataUseRatioText = ((int) (data.dataUseRatio + 0.5f)).ToString() + "%";
                    string dataUseColor = " green;";
                    // The colour test uses the unrounded ratio, so 94.6 shows "95%" yet is red.
                    // The value 95.0 itself stays green.
                    if (data.dataUseRatio < 95.0)
                    {
                        dataUseColor = " red;";
                    }
                    // Row order is theoretical total, actual total, theoretical above mask
                    // (possible count), actual above mask (complete count), missed, deleted, then
                    // the coloured use ratio.
                    qualityHtml = qualityHtml + "<tr>" + strTheoreticalComplete + "<td>" + possObsEpochText + "</td>" + strActualComplete + "<td>" + completeObsEpochText + "</td>" + strTheoreticalCompleteAbove + "<td>" + possObsAboveText + "</td>" + strActualCompleteAbove + "<td>" + completeObsAboveText + "</td>" + strMissedNumAbove + "<td>" + missedObsAboveText + "</td>" + strDelObsAbove + "<td>" + delObsAboveText + "</td>" + strDataUseRatio + "<td' style=\"background-color:" + dataUseColor + "\";>" + dataUseRatioText + "</td></tr>";
                    slipHtml = "<table style=\"display:block;float:left;padding-left:15px\">" + BRANOVO.Properties.Resources.strSlipOverallQuality + "</table>";
                    string strSIPCounntAboveEM = BRANOVO.Properties.Resources.strSIPCounntAboveEM + data.degElevationMask.ToString() + "°/";
                    // The below-mask and above-mask IOD slip counts are read here. The row at the
                    // end of this table places the above count first.
                    string iodSlipBelowText = data.numOfIodSlipBelowEM.ToString();
                    string strMaskAngleSlipBelow = BRANOVO.Properties.Resources.strMaskAngleSlipBelow + data.degElevationMask.ToString() + "°/";
                    string iodSlipAboveText = data.numOfIodSlipAboveEM.ToString();
                    string strMaskAngleCycSlipTitle = BRANOVO.Properties.Resources.strMaskAngleCycSlipTitle + data.degElevationMask.ToString() + "°/";
                    string iodOrMpSlipBelowText = data.numOfIODOrMpSlipBelowEM.ToString();
                    string strMaskAngleCycSlipTitle2 = BRANOVO.Properties.Resources.strMaskAngleCycSlipTitle2 + data.degElevationMask.ToString() + "°/";
                    string iodOrMpSlipAboveText = data.numOfIODOrMpSlipAboveEM.ToString();
                    string strSlipRatio = BRANOVO.Properties.Resources.strSlipRatio;
                    // Same half-up rounding as the use ratio, so 12.5 shows 13.
                    string slipRatioText = ((int) (data.oSlipsRatio + 0.5)).ToString();
                    string slipRatioColor = " green;";
                    // Red when oSlipsRatio times slipThreshold falls below 1000. For example, with
                    // slipThreshold 10 any ratio under 100 is red.
                    if ((data.oSlipsRatio * Param.slipThreshold) < 1000.0)
                    {
                        slipRatioColor = " red;";
                    }
                    // The IOD-or-MP below-mask count follows strMaskAngleCycSlipTitle, and the
                    // above-mask count follows strMaskAngleCycSlipTitle2.
                    slipHtml = slipHtml + "<tr>" + strSIPCounntAboveEM + "<td>" + iodSlipAboveText + "</td>" + strMaskAngleSlipBelow + "<td>" + iodSlipBelowText + "</td>" + strMaskAngleCycSlipTitle + "<td>" + iodOrMpSlipBelowText + "</td>" + strMaskAngleCycSlipTitle2 + "<td>" + iodOrMpSlipAboveText + "</td>" + strSlipRatio + "<td' style=\"background-color:" + slipRatioColor + "\";>" + slipRatioText + "</td></tr>";
                    multipathHtml = "<table style=\"display:block;float:left;padding-left:15px\">" + BRANOVO.Properties.Resources.strMPErrorQuality + "</table>";
                    string strMPRMS = BRANOVO.Properties.Resources.strMPRMS;
                    // Math.Round with two digits uses round-half-to-even by default, so 0.125
                    // shows 0.12.
                    string meanRmsMp1Text = Math.Round((double) data.meanRmsMp1, 2).ToString();
                    string strMeanRmsMp = BRANOVO.Properties.Resources.strMeanRmsMp;
                    string meanRmsMp2Text = Math.Round((double) data.meanRmsMp2, 2).ToString();
                    string mp1Color = " green;";
                    string mp2Color = " green;";
                    // Only values strictly above the Param limit turn red; a value equal to the
                    // limit stays green.
                    if (data.meanRmsMp1 > Param.maxMp1Rms)
                    {
                        mp1Color = " red;";
                    }
                    if (data.meanRmsMp2 > Param.maxMp2Rms)
                    {
                        mp2Color = " red;";
                    }
                    multipathHtml = multipathHtml + "<tr>" + strMPRMS + "<td' style=\"background-color:" + mp1Color + "\";>" + meanRmsMp1Text + "</td>" + strMeanRmsMp + "<td' style=\"background-color:" + mp2Color + "\";>" + meanRmsMp2Text + "</td></tr>";
                    // The four detail tables below are built only when this flag is set. Otherwise
                    // detailHtml gets just the closing row.
                    if (Param.showExtendInfo)
                    {
                        detailHtml = "<table style=\"display:block;float:left;padding-left:15px\">" + BRANOVO.Properties.Resources.CycleSlipAndDataDetail + "</table>";
                        string strMaskAngle = BRANOVO.Properties.Resources.strMaskAngle;
                        // The title closes the caption row with the mask angle and opens the row
                        // that holds the column headers.
                        string maskAngleTitle = strMaskAngle + data.degElevationMask.ToString() + "°</td></tr><tr>";
                        string strPrn = BRANOVO.Properties.Resources.strPrn;
                        string strPossibleSlips = BRANOVO.Properties.Resources.strPossibleSlips;
                        string strCompleteData = BRANOVO.Properties.Resources.strCompleteData;
                        string strMissData = BRANOVO.Properties.Resources.strMissData;
                        detailHtml = detailHtml + maskAngleTitle + "<td>" + strPrn + "</label><label style=\"background-color:blue;\">" + strPossibleSlips + "</label><label style=\"background-color:blue;\">" + strCompleteData + "</label><label style=\"background-color:blue;\">" + strMissData + "</label><br>";
                        // First pass over svData. It finds the largest MP1 RMS, MP2 RMS,
                        // above-mask slip count and completeness ratio, which the later passes use
                        // to show each satellite as a percentage of the largest. The maxima start
                        // at 0.
                        double maxMp1Rms = 0.0;
                        double maxMp2Rms = 0.0;
                        int maxSlips = 0;
                        double maxCompleteRatio = 0.0;
                        for (int k = 0; k < data.svData.Count; k++)
                        {
                            if (maxMp1Rms < data.svData[k].mp1Rms)
                            {
                                maxMp1Rms = data.svData[k].mp1Rms;
                            }
                            if (maxMp2Rms < data.svData[k].mp2Rms)
                            {
                                maxMp2Rms = data.svData[k].mp2Rms;
                            }
                            if (maxSlips < data.svData[k].numOfSlipsAboveEM)
                            {
                                maxSlips = data.svData[k].numOfSlipsAboveEM;
                            }
                            // Computed in double, so a zero possible count does not throw. 0/0
                            // gives NaN, which never wins the comparison below, while a nonzero
                            // count over zero gives infinity, which does.
                            double completeRatio = ((double) data.svData[k].numOfCompleteEM) / ((double) data.svData[k].numOfPossEM);
                            if (maxCompleteRatio < completeRatio)
                            {
                                maxCompleteRatio = completeRatio;
                            }
                        }
                        // Second pass: one multipath row per satellite, with the same system
                        // naming as above but without zero padding on the number.
                        for (int m = 0; m < data.svData.Count; m++)
                        {
                            int satSystem = 0;
                            IdentifySatSys(data.svData[m].prn, ref satSystem);
                            string systemName = "";
                            int prnOffset = 0;
                            if (satSystem == 0)
                            {
                                systemName = BRANOVO.Properties.Resources.strSystemGPS;
                                prnOffset = Constant.PRN_GPS_START - 1;
                            }
                            else if (satSystem == 1)
                            {
                                systemName = BRANOVO.Properties.Resources.strSystemGLO;
                                prnOffset = Constant.PRN_GLONASS_START - 1;
                            }
                            else if (satSystem == 2)
                            {
                                systemName = BRANOVO.Properties.Resources.strSystemBDS;
                                prnOffset = Constant.PRN_COMPASS_START - 1;
                            }
                            string prnText = systemName + (data.svData[m].prn - prnOffset).ToString();
                            double mp1Rms = data.svData[m].mp1Rms;
                            double mp2Rms = data.svData[m].mp2Rms;
                            // Absolute RMS values are shown to one decimal. The colour tests below
                            // use the unrounded values.
                            string mp1RmsText = mp1Rms.ToString("0.0");
                            string mp2RmsText = mp2Rms.ToString("0.0");
                            // Relative to the first-pass maximum. For example, RMS values 0.25 and
                            // 1.0 give ratios 0.25 and 1.0.
                            double mp1Ratio = mp1Rms / maxMp1Rms;
                            double mp2Ratio = mp2Rms / maxMp2Rms;
                            // The int cast truncates, so 0.999 shows 99% and the satellite holding
                            // the maximum shows 100%.
                            string mp1RatioText = ((int) (100.0 * mp1Ratio)).ToString() + "%";
                            string mp2RatioText = ((int) (100.0 * mp2Ratio)).ToString() + "%";
                            string mp1CellColor = " green";
                            string mp1CellStyle = ";padding-left:10px\">";
                            // Above the limit, the absolute cell switches to white text, and the
                            // relative cell's colour changes from green to red.
                            if (mp1Rms > Param.maxMp1Rms)
                            {
                                mp1CellColor = " red";
                                mp1CellStyle = ";padding-left:10px;color:white\">";
                            }
                            string mp2CellColor = " green";
                            string mp2CellStyle = ";padding-left:10px\">";
                            if (mp2Rms > Param.maxMp2Rms)
                            {
                                mp2CellColor = " red";
                                mp2CellStyle = ";padding-left:10px;color:white\">";
                            }
                            // Average elevation is shown to one decimal with a degree sign.
                            string aveElevText = data.svData[m].aveElev.ToString("0.0") + "°";
                            // The U+3000 ideographic spaces are used as fixed-width padding
                            // between the PRN and the elevation.
                            detailHtml = detailHtml +
                                "<tr><td>" + prnText + "-\u3000\u3000\u3000" + aveElevText +
                                "<label style=\"background-color:" + mp1CellStyle + "\";>" +
                                mp1RmsText +
                                "</label><label  style=\"background-color:" + mp1CellColor +
                                mp1RatioText +
                                "</label><label style=\"background-color:" + mp2CellStyle + "\";>" +
                                mp2RmsText +
                                "<label style=\"background-color:" + mp2CellColor +
                                mp2RatioText +
                                "</label>";
                        }
                        // Closes the row opened for the multipath rows before the tracking section
                        // title is appended.
                        detailHtml = detailHtml + "</td></tr>";
                        // Like the multipath title, this carries the elevation mask and opens the
                        // column-header row.
                        string satTrackingTitle = BRANOVO.Properties.Resources.strSatTrackingInfo + data.degElevationMask.ToString() + "°</td></tr><tr>";
                        strPrn = BRANOVO.Properties.Resources.strPrn;
                        string strElRange = BRANOVO.Properties.Resources.strElRange;
                        string strTotalEpochCycles = BRANOVO.Properties.Resources.strTotalEpochCycles;
                        string strActualEpochCycles = BRANOVO.Properties.Resources.strActualEpochCycles;
                        string strEpochRatio = BRANOVO.Properties.Resources.strEpochRatio;
                        string strSlipFreq = BRANOVO.Properties.Resources.strSlipFreq;
                        detailHtml = detailHtml + satTrackingTitle + "<td>" + strPrn + "</label><label style=\"background-color:blue;\">" + strElRange + "</label><label style=\"background-color:blue;\">" + strTotalEpochCycles + "</label><label style=\"background-color:blue;\">" + strActualEpochCycles + "</label><label style=\"background-color:blue;\">" + strEpochRatio + "</label><label style=\"background-color:blue;\">" + strSlipFreq + "</label><br>";
                        // Third pass: tracking rows with the elevation range, possible and
                        // complete epoch counts, absolute and relative completeness, and the slip
                        // count.
                        for (int n = 0; n < data.svData.Count; n++)
                        {
                            int satSystem = 0;
                            IdentifySatSys(data.svData[n].prn, ref satSystem);
                            string systemName = "";
                            int prnOffset = 0;
                            if (satSystem == 0)
                            {
                                systemName = BRANOVO.Properties.Resources.strSystemGPS;
                                prnOffset = Constant.PRN_GPS_START - 1;
                            }
                            else if (satSystem == 1)
                            {
                                systemName = BRANOVO.Properties.Resources.strSystemGLO;
                                prnOffset = Constant.PRN_GLONASS_START - 1;
                            }
                            else if (satSystem == 2)
                            {
                                systemName = BRANOVO.Properties.Resources.strSystemBDS;
                                prnOffset = Constant.PRN_COMPASS_START - 1;
                            }
                            string prnText = systemName + (data.svData[n].prn - prnOffset).ToString();
                            string minElevText = data.svData[n].minElev.ToString("0.0") + "°";
                            string maxElevText = data.svData[n].maxElev.ToString("0.0") + "°";
                            string possEpochText = data.svData[n].numOfPossEM.ToString();
                            string completeEpochText = data.svData[n].numOfCompleteEM.ToString();
                            // Same fraction as in the first pass. Format "00.0" of the percentage
                            // turns 0.953 into "95.3" and 0.05 into "05.0".
                            double completeRatio = ((double) data.svData[n].numOfCompleteEM) / ((double) data.svData[n].numOfPossEM);
                            completeEpochText = completeEpochText + ":" + (100.0 * completeRatio).ToString("00.0") + "%";
                            string completeCellStyle = ";padding-left:10px\">";
                            string completeCellColor = " green";
                            // This satellite's completeness divided by the largest completeness,
                            // truncated. For example, 90 of 100 with a maximum ratio of 0.95 gives
                            // 9000 / 95 = 94.7, shown as 94%.
                            string relativeCompleteText = ((int) ((100.0 * data.svData[n].numOfCompleteEM) / (maxCompleteRatio * data.svData[n].numOfPossEM))).ToString() + "%";
                            // Compares the fraction in the 0 to 1 range, not the percentage,
                            // against Param.dataComThreshold. A ratio equal to the threshold
                            // counts as green.
                            if (completeRatio >= Param.dataComThreshold)
                            {
                                completeCellStyle = ";padding-left:10px\">";
                                completeCellColor = " green";
                            }
                            else
                            {
                                completeCellStyle = ";padding-left:10px;color:white\">";
                                completeCellColor = " red";
                            }
                            string slipsText = data.svData[n].numOfSlipsAboveEM.ToString();
                            string slipCellColor = " green";
                            string slipCellStyle = ";padding-left:10px\">";
                            // This initial text is what remains when maxSlips is 0.
                            string relativeSlipText = ";padding-left:10px\">";
                            // Avoids integer division by zero when no satellite has slips above
                            // the mask. Integer division truncates, so 3 slips against a maximum
                            // of 7 gives 300 / 7, shown as 42%.
                            if (maxSlips != 0)
                            {
                                relativeSlipText = ((100 * data.svData[n].numOfSlipsAboveEM) / maxSlips).ToString() + "%";
                            }
                            // Only counts strictly above Param.slipThreshold turn red; a count
                            // equal to it stays green.
                            if (data.svData[n].numOfSlipsAboveEM > Param.slipThreshold)
                            {
                                slipCellColor = " red";
                                slipCellStyle = ";padding-left:10px;color:white\">";
                            }
                            else
                            {
                                slipCellColor = " green";
                                slipCellStyle = ";padding-left:10px\">";
                            }
                            // Each tracking row joins the PRN, min and max elevation and possible
                            // epochs with ideographic spaces, followed by the coloured
                            // completeness and slip cells.
                            detailHtml = detailHtml +
                                "<tr><td>" + prnText +
                                "-\u3000\u3000" + minElevText +
                                "-\u3000\u3000" + maxElevText +
                                "-\u3000\u3000" + possEpochText +
                                "</label><label style=\"background-color:" + completeCellStyle + "\";>" +
                                completeEpochText +
                                "</label><label style=\"background-color:" + completeCellColor +
                                relativeCompleteText +
                                "</td><label style=\"background-color:" + slipCellStyle + "\";>" +
                                slipsText +
                                "</label><label style=\"background-color:" + slipCellColor +
                                relativeSlipText;
                        }
                        // The L1 section lists possible and actual half-cycle counts per
                        // satellite, titled with the elevation mask.
                        string l1Title = BRANOVO.Properties.Resources.strL1HalfCycleFreq + data.degElevationMask.ToString() + "°</td></tr><tr>";
                        strPrn = BRANOVO.Properties.Resources.strPrn;
                        string strPossible = BRANOVO.Properties.Resources.strPossible;
                        string strActual = BRANOVO.Properties.Resources.strActual;
                        detailHtml = detailHtml + l1Title + "<td>" + strPrn + "</label><label style=\"background-color:blue;\">" + strPossible + "</label><label style=\"background-color:blue;\">" + strActual + "</label><br>";
                        for (int l1Index = 0; l1Index < data.svData.Count; l1Index++)
                        {
                            // Satellites with no possible L1 count are skipped entirely. This
                            // keeps the later division by numOfPossL1 off zero, so the ternary
                            // guard in the ratio never takes its fallback here.
                            if (data.svData[l1Index].numOfPossL1 != 0)
                            {
                                int satSystem = 0;
                                IdentifySatSys(data.svData[l1Index].prn, ref satSystem);
                                string systemName = "";
                                int prnOffset = 0;
                                if (satSystem == 0)
                                {
                                    systemName = BRANOVO.Properties.Resources.strSystemGPS;
                                    prnOffset = Constant.PRN_GPS_START - 1;
                                }
                                else if (satSystem == 1)
                                {
                                    systemName = BRANOVO.Properties.Resources.strSystemGLO;
                                    prnOffset = Constant.PRN_GLONASS_START - 1;
                                }
                                else if (satSystem == 2)
                                {
                                    systemName = BRANOVO.Properties.Resources.strSystemBDS;
                                    prnOffset = Constant.PRN_COMPASS_START - 1;
                                }
                                string prnText = systemName + (data.svData[l1Index].prn - prnOffset).ToString();
                                string possL1Text = data.svData[l1Index].numOfPossL1.ToString();
                                string actualL1Text = data.svData[l1Index].numOfActualL1.ToString();
                                double actualL1Ratio = ((double) data.svData[l1Index].numOfActualL1) / ((double) ((data.svData[l1Index].numOfPossL1 == 0) ? 1 : data.svData[l1Index].numOfPossL1));
                                // The ratio is shown with one decimal after the count. For
                                // example, 7 of 9 shows "7:77.8%".
                                actualL1Text = actualL1Text + ":" + (100.0 * actualL1Ratio).ToString("00.0") + "%";
                                string l1CellStyle = ";padding-left:10px\">";
                                string l1CellColor = " green";
                                // The same ratio is truncated to a whole percent, so 7 of 9 shows
                                // 77% here.
                                string l1RatioText = ((int) ((100.0 * data.svData[l1Index].numOfActualL1) / data.svData[l1Index].numOfPossL1)).ToString() + "%";
                                // Like the tracking table, this compares the 0 to 1 fraction with
                                // Param.dataComThreshold, and equality is green.
                                if (actualL1Ratio >= Param.dataComThreshold)
                                {
                                    l1CellStyle = ";padding-left:10px\">";
                                    l1CellColor = " green";
                                }
                                else
                                {
                                    l1CellStyle = ";padding-left:10px;color:white\">";
                                    l1CellColor = " red";
                                }
                                detailHtml = detailHtml +
                                    "<tr><td>" + prnText +
                                    "-\u3000\u3000" + possL1Text +
                                    "</label><label style=\"background-color:" + l1CellStyle + "\";>" +
                                    actualL1Text +
                                    "</label><label style=\"background-color:" + l1CellColor +
                                    l1RatioText;
                            }
                        }
                        // The L2 section mirrors the L1 section field for field, using the L2
                        // counts and labels.
                        string l2Title = BRANOVO.Properties.Resources.strL2HalfCycleFreq + data.degElevationMask.ToString() + "°</td></tr><tr>";
                        strPrn = BRANOVO.Properties.Resources.strPrn;
                        string strPossibleL2 = BRANOVO.Properties.Resources.strPossibleL2;
                        string strActualL2 = BRANOVO.Properties.Resources.strActualL2;
                        detailHtml = detailHtml + l2Title + "<td>" + strPrn + "</label><label style=\"background-color:blue;\">" + strPossibleL2 + "</label><label style=\"background-color:blue;\">" + strActualL2 + "</label><br>";
                        for (int l2Index = 0; l2Index < data.svData.Count; l2Index++)
                        {
                            // Satellites with zero possible L2 count are left out, which keeps the
                            // truncated percentage below off a zero divisor.
                            if (data.svData[l2Index].numOfPossL2 != 0)
                            {
                                int satSystem = 0;
                                IdentifySatSys(data.svData[l2Index].prn, ref satSystem);
                                string systemName = "";
                                int prnOffset = 0;
                                if (satSystem == 0)
                                {
                                    systemName = BRANOVO.Properties.Resources.strSystemGPS;
                                    prnOffset = Constant.PRN_GPS_START - 1;
                                }
                                else if (satSystem == 1)
                                {
                                    systemName = BRANOVO.Properties.Resources.strSystemGLO;
                                    prnOffset = Constant.PRN_GLONASS_START - 1;
                                }
                                else if (satSystem == 2)
                                {
                                    systemName = BRANOVO.Properties.Resources.strSystemBDS;
                                    prnOffset = Constant.PRN_COMPASS_START - 1;
                                }
                                string prnText = systemName + (data.svData[l2Index].prn - prnOffset).ToString();
                                string possL2Text = data.svData[l2Index].numOfPossL2.ToString();
                                string actualL2Text = data.svData[l2Index].numOfActualL2.ToString();
                                double actualL2Ratio = ((double) data.svData[l2Index].numOfActualL2) / ((double) ((data.svData[l2Index].numOfPossL2 == 0) ? 1 : data.svData[l2Index].numOfPossL2));
                                // Same formatting as L1. For example, 18 of 20 shows "18:90.0%".
                                actualL2Text = actualL2Text + ":" + (100.0 * actualL2Ratio).ToString("00.0") + "%";
                                string l2CellStyle = ";padding-left:10px\">";
                                string l2CellColor = " green";
                                string l2RatioText = ((int) ((100.0 * data.svData[l2Index].numOfActualL2) / data.svData[l2Index].numOfPossL2)).ToString() + "%";
                                // Below the threshold the cell gets white text and the relative
                                // cell turns red, as in the L1 rows.
                                if (actualL2Ratio >= Param.dataComThreshold)
                                {
                                    l2CellStyle = ";padding-left:10px\">";
                                    l2CellColor = " green";
                                }
                                else
                                {
                                    l2CellStyle = ";padding-left:10px;color:white\">";
                                    l2CellColor = " red";
                                }
                                detailHtml = detailHtml +
                                    "<tr><td>" + prnText +
                                    "-\u3000\u3000" + possL2Text +
                                    "</label><label style=\"background-color:" + l2CellStyle + "\";>" +
                                    actualL2Text +
                                    "</label><label style=\"background-color:" + l2CellColor +
                                    l2RatioText;
                            }
                        }
                    }
                    // Appended for every entry that is not abNormal, whether or not the extended
                    // tables were built.
                    detailHtml = detailHtml + "</td></tr>";
                }
                string htmlEnd = "</div></body></html>";
                // Only the first entry prepends the document head, style block and opening body
                // tags.
                if (j == 0)
                {
                    html = head + headStyle + headStyleEnd + bodyStart;
                }
                // Sections are added in a fixed order. An abNormal entry contributes only its
                // title and file-info block, because the other strings are still empty.
                html = html + titleHtml + fileInfoHtml + basicInfoHtml + qualityHtml + slipHtml + multipathHtml + detailHtml;
                // For a one-element list both this test and the first-entry test are true in the
                // same pass, so that entry is both opened and closed.
                if (j == (count - 1))
                {
                    html = html + htmlEnd;
                }
            }
            // The caller receives the complete markup. With an empty input list this is the empty
            // string.
            return html;
        }
    }
}
