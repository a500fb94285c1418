/*
 * Builds a quality report page as one HTML string from an SFileData. The page has a styled head,
 * an optional red warning banner, a centred table with one header row and one row per entry in
 * sData.svData, and a footer stamped with the generation time. Two Param settings shape the
 * output. showExtendInfo chooses between a compact and a line-broken head, sets the warning
 * colour, and adds eight L2, slip, MP2 and elevation columns with threshold highlighting.
 * outputSentaceList decides how many observation groups the header and each row receive. Each
 * row's system is found by comparing its prn with the GPS, GLONASS and COMPASS upper bounds in
 * Constant, in that order.
 */
using System;
using System.Security;
using System.Security.Cryptography;
namespace BRANOVO{
    public partial class FileOperation
    {
        /// <summary>
        /// Returns the whole page as a single string and writes nothing to disk itself. sData and
        /// its svData list are dereferenced without checks, so both must be non-null. Rows follow
        /// the order of svData, and an empty list yields only the header row.
        /// Param.outputSentaceList is compared with six exact strings, commas and no spaces, so a
        /// value such as "C, P" matches none of them.
        /// </summary>
        public static string writeHtmlReportFile(SFileData sData)
        {
            // Accumulates the page; each block below appends to it in document order, so moving a
            // block moves that section in the output.
            string sRtn;
            
            // numOfSvs is read once before the loop, and i walks svData from index 0.
            int numOfSvs, i;
            // Scratch texts reused for every row. s2 and s4 start out as the L1 values, s6 is the
            // MP1 value, and s3, s5 and s7 to s11 are the extended columns. The extended branch
            // reassigns s3 and s4, so their meaning depends on where they are read.
            string s2, s3, s4, s5, s6, s7, s8, s9, s10, s11;
            // Starts empty so every later block can use += without a null check.
            sRtn = "";
            // The two head variants differ in three ways. The extended one puts no line breaks
            // between head lines, colours warning cells red instead of black, and lets the .frame
            // class grow to 800px instead of 720px.
            if(Param.showExtendInfo )
            {
                // Only the closing <body> tag is followed by CRLF here, so the whole head comes
                // out as one long source line; cells flagged later with class warningtd show red
                // text on grey.
                sRtn += "<html>" +
                        "<head>" +
                        " <meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\">" +
                        " <title>HQC质量报告</title>" +
                        " <style type=\"text/css\">" +
                        "  html, body { font-family: Verdana, sans-serif; font-size: 12.4px; }   " +
                        "  h1 { font-size: 2.0em; margin-bottom: 5px; }" +
                        "  h2 { font-size: 1.8em; margin-bottom: 5px; }" +
                        "  h3 { font-size: 1.6em; margin-bottom: 5px; }" +
                        "  h4 { font-size: 1.4em; margin-bottom: 5px;} " +
                        "  .createdby {font-size: 0.9em; color: #666666; margin-top: 10px;}" +
                        "  .createdby a {color: #666666;}" +
                        "  td {white-space: nowrap; text-align: right; padding: 3px; margin: 0px;}" +
                        "  .warningtd {color: red;  background-color: #ddd;}" +
                        "  .frame {margin: 0px; padding: 4px; min-width:600px; max-width:800px; border: 1px solid black;}" +
                        "" +
                        " </style>" +
                        "</head>" +
                        "" +
                        "<body>" + "\r\n";
            }
            else
            {
                // Every head line ends with CRLF in this variant. .warningtd keeps the grey
                // background but uses black text, so flagged cells stand out only by their
                // shading.
                sRtn += "<html>" + "\r\n" +
                        "<head>" + "\r\n" +
                        "  <meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\">" + "\r\n" +
                        "  <title>HQC质量报告</title>" + "\r\n" +
                        "" + "\r\n" +
                        "  <style type=\"text/css\">" + "\r\n" +
                        "  html, body { font-family: Verdana, sans-serif; font-size: 12.4px; }   " + "\r\n" +
                        "  h1 { font-size: 2.0em; margin-bottom: 5px; }" + "\r\n" +
                        "  h2 { font-size: 1.8em; margin-bottom: 5px; }" + "\r\n" +
                        "  h3 { font-size: 1.6em; margin-bottom: 5px; }" + "\r\n" +
                        "  h4 { font-size: 1.4em; margin-bottom: 5px;}" + "\r\n" +
                        "  .createdby {font-size: 0.9em; color: #666666; margin-top: 10px;}" + "\r\n" +
                        "  .createdby a {color: #666666;}" + "\r\n" +
                        "  td {white-space: nowrap; text-align: right; padding: 3px; margin: 0px;}" + "\r\n" +
                        "  .warningtd {color: black;  background-color: #ddd;}" + "\r\n" +
                        "  .frame {margin: 0px; padding: 4px; min-width:600px; max-width:720px; border: 1px solid black;}" + "\r\n" +
                        "  </style>" + "\r\n" +
                        "</head>" + "\r\n" +
                        "<body>" + "\r\n";
            }
            // When abNormal is set, a red banner with errMsg and both input file names goes above
            // the table. The table is still written after it, so the returned string always holds
            // the full report.
            if (sData.abNormal )
            {
                sRtn += "<h3><font face=\"arial\" color=\"red\"> 警告：" + sData.errMsg + "</font><h4> 文件： " + sData.inputOFile + " (O文件)</h4> <h4> 文件： " + sData.inputNFile + " (N文件)</h4></h3> <p><p>" + "\r\n";
            }     
            // The table is centred with cell spacing 3. The first two headers are fixed, and the
            // rest come from the switch below and, in extended mode, from the eight extra headers.
            // The row is closed only after both.
            sRtn +=  "<table align=center border=1 frame=void cellspacing=3>" + "<tr style=background-color:yellow>" +
                 "  <th>卫导系统</th>" +
                 "  <th>完整及可能观测秒数</th>";
               
            // Each case adds one three-header group per letter code plus a final MP1 header. "C"
            // gives the C1 group, "C,P" adds a P1 group, "C,D" and "C,S" add a C2 group, and the
            // three-letter cases add both. For example, "C,P,D" appends 3+3+3+1 = 10 headers. Any
            // other value appends none.
            switch(Param.outputSentaceList)
            {
                case "C":
                    // Four headers: the C1 complete, possible and ratio columns, then MP1.
                    sRtn += "  <th>完整的C1观测值数</th>" +
                            "  <th>可能的C1观测值数</th>" +
                            "  <th>实际/理论C1</th>" +
                            "  <th>MP1(cm)</th>" ;
    
                    break;

                case "C,P":
                    // The P1 group repeats the C1 wording, giving seven headers.
                    sRtn += "  <th>完整的C1观测值数</th>" +
                            "  <th>可能的C1观测值数</th>" +
                            "  <th>实际/理论C1</th>" +
                            "  <th>完整的P1观测值数</th>" +
                            "  <th>可能的P1观测值数</th>" +
                            "  <th>实际/理论P1</th>" +
                            "  <th>MP1(cm)</th>";   
                    break;
                
                case "C,D":
                    // The C2 group lists the theoretical count before the actual one, the reverse
                    // of the C1 group's complete-then-possible order.
                    sRtn += "  <th>完整的C1观测值数</th>" +
                            "  <th>可能的C1观测值数</th>" +
                            "  <th>实际/理论C1</th>" +
                            "  <th>理论C2观测值数</th>" +
                            "  <th>实际C2观测值数</th>" +
                            "  <th>实际/理论C2</th>" +
                            "  <th>MP1(cm)</th>";      
                    break;
                
                case "C,S":
                    // Same seven headers as "C,D"; the S code changes no header text.
                    sRtn += "  <th>完整的C1观测值数</th>" +
                            "  <th>可能的C1观测值数</th>" +
                            "  <th>实际/理论C1</th>" +
                            "  <th>理论C2观测值数</th>" +
                            "  <th>实际C2观测值数</th>" +
                            "  <th>实际/理论C2</th>" +
                            "  <th>MP1(cm)</th>";      
                    break;
                
                case "C,P,D":
                    // C1, P1 and C2 groups plus MP1, ten headers in all.
                    sRtn += "  <th>完整的C1观测值数</th>" +
                            "  <th>可能的C1观测值数</th>" +
                            "  <th>实际/理论C1</th>" +
                            "  <th>完整的P1观测值数</th>" +
                            "  <th>可能的P1观测值数</th>" +
                            "  <th>实际/理论P1</th>" +
                            "  <th>理论C2观测值数</th>" +
                            "  <th>实际C2观测值数</th>" +
                            "  <th>实际/理论C2</th>" +
                            "  <th>MP1(cm)</th>";   
                    break;
                
                case "C,P,S":
                    // Identical to the "C,P,D" headers.
                    sRtn += "  <th>完整的C1观测值数</th>" +
                            "  <th>可能的C1观测值数</th>" +
                            "  <th>实际/理论C1</th>" +
                            "  <th>完整的P1观测值数</th>" +
                            "  <th>可能的P1观测值数</th>" +
                            "  <th>实际/理论P1</th>" +
                            "  <th>理论C2观测值数</th>" +
                            "  <th>实际C2观测值数</th>" +
                            "  <th>实际/理论C2</th>" +
                            "  <th>MP1(cm)</th>";   
                    break;
            } 
            if (Param.showExtendInfo)
            {
                // Eight headers for the possible and actual L2 counts, L2 completeness, slip
                // seconds, MP2, and minimum, maximum and mean elevation. Their cells come from the
                // extended block at the end of each row.
                sRtn += "  <th>理论L2观测值数</th>" +
                        "  <th>实际L2观测值数</th>" +
                        "  <th>L2数据完整率(%)</th>" +
                        "  <th>L2周跳总秒数</th>" + 
                        "  <th>MP2(cm)</th>" +
                        "  <th>最小卫星高度角(度)</th>" +
                        "  <th>最大卫星高度角(度)</th>" +
                        "  <th>平均卫星高度角(度)</th>";

            }
            // Closes the header row. With an unmatched outputSentaceList only the two fixed
            // headers and any extended ones appear.
            sRtn += "</tr>";
                
            //开始数据格式的报告
            i = 0;
            // Rows are written in list order, one per entry, with no sorting or grouping by
            // system.
            numOfSvs = sData.svData.Count;
            while (i < numOfSvs)
            {
                // A zero possible-L1 count prints N/A for both the actual count and the ratio,
                // which also avoids a division by zero.
                if (sData.svData[i].numOfPossL1 == 0)
                {
                    s2 = "N/A";
                    s4 = "N/A";
                }
                else
                {
                    s2  = sData.svData[i].numOfActualL1.ToString();
                    // Multiplying by 100.0 first makes the division floating point. For example,
                    // 950 actual of 1000 possible gives "95.0", and 1 of 3 gives "33.3".
                    s4 = (100.0 * sData.svData[i].numOfActualL1 / sData.svData[i].numOfPossL1).ToString("0.0");
           
                }


                // Opens the row with the system label and the L1 cells, then leaves a <td> open
                // for the MP1 value appended after this switch. The label is chosen by the first
                // upper prn bound the prn does not exceed, checked GPS, then GLONASS, then
                // COMPASS.
                switch(Param.outputSentaceList)
                {
                    case "C":
                        // The GPS bound is PRN_GPS_START + PRN_GPS_NUM - 1, the last prn in that
                        // range; the other systems use the same form.
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            // Cells: label, numOfPossL1, s2, numOfPossL1 again, s4, then the open
                            // MP1 cell.
                            sRtn += "<tr>" + "  <td>" + "GPS  G" + sData.svData[i].prn + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                        }
                        else
                        {
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                // GLONASS labels print the offset from PRN_GLONASS_START plus one,
                                // so a prn equal to that start prints "GLO  R1", while GPS labels
                                // print the prn itself.
                                sRtn += "<tr>" + "  <td>" + "GLO  R" + (sData.svData[i].prn - Constant.PRN_GLONASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                            }
                            else
                            {
                                // A prn above the COMPASS bound matches none of the three tests,
                                // so nothing is appended for it in this switch.
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    // COMPASS numbering works like GLONASS: a prn one past
                                    // PRN_COMPASS_START prints "COM  C2".
                                    sRtn += "<tr>" + "  <td>" + "COM  C" + (sData.svData[i].prn - Constant.PRN_COMPASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                                }
                            }
                        }
                        break;
                    
                    case "C,P":
                        // The multi-letter cases repeat the same four value cells once per group,
                        // reusing the L1 numbers. "C,P" writes numOfPossL1, s2, numOfPossL1, s4
                        // twice.
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            sRtn += "<tr>" + "  <td>" + "GPS  G" + sData.svData[i].prn + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                        }
                        else
                        {
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                sRtn += "<tr>" + "  <td>" + "GLO  R" + (sData.svData[i].prn - Constant.PRN_GLONASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                            }
                            else
                            {
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    sRtn += "<tr>" + "  <td>" + "COM  C" + (sData.svData[i].prn - Constant.PRN_COMPASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                                }
                            }
                        }
                        break;
                    
                    case "C,D":
                        // Writes exactly the same row start as "C,P"; the D code adds no different
                        // values here.
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            sRtn += "<tr>" + "  <td>" + "GPS  G" + sData.svData[i].prn + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                        }
                        else
                        {
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                sRtn += "<tr>" + "  <td>" + "GLO  R" + (sData.svData[i].prn - Constant.PRN_GLONASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                            }
                            else
                            {
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    sRtn += "<tr>" + "  <td>" + "COM  C" + (sData.svData[i].prn - Constant.PRN_COMPASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                                }
                            }
                        }
                        break;
                    
                    case "C,S":
                        // Also the same as "C,P"; the S code changes nothing in these cells.
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            sRtn += "<tr>" + "  <td>" + "GPS  G" + sData.svData[i].prn + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                        }
                        else
                        {
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                sRtn += "<tr>" + "  <td>" + "GLO  R" + (sData.svData[i].prn - Constant.PRN_GLONASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                            }
                            else
                            {
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    sRtn += "<tr>" + "  <td>" + "COM  C" + (sData.svData[i].prn - Constant.PRN_COMPASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                                }
                            }
                        }
                        break;
                    
                    case "C,P,D":
                        // Three repetitions of the four L1 cells; "C,P,S" below writes the same
                        // text.
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            sRtn += "<tr>" + "  <td>" + "GPS  G" + sData.svData[i].prn + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                        }
                        else
                        {
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                sRtn += "<tr>" + "  <td>" + "GLO  R" + (sData.svData[i].prn - Constant.PRN_GLONASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                            }
                            else
                            {
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    sRtn += "<tr>" + "  <td>" + "COM  C" + (sData.svData[i].prn - Constant.PRN_COMPASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                                }
                            }
                        }
                        break;
                    
                    case "C,P,S":
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            sRtn += "<tr>" + "  <td>" + "GPS  G" + sData.svData[i].prn + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                        }
                        else
                        {
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                sRtn += "<tr>" + "  <td>" + "GLO  R" + (sData.svData[i].prn - Constant.PRN_GLONASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                            }
                            else
                            {
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    sRtn += "<tr>" + "  <td>" + "COM  C" + (sData.svData[i].prn - Constant.PRN_COMPASS_START + 1) + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s2 + "</td>" + "  <td>" + sData.svData[i].numOfPossL1.ToString() + "</td>" + "  <td>" + s4 + "</td>" + "  <td>";
                                }
                            }
                        }
                        break;
   
                }

                // The MP1 RMS is stored in metres and printed in cm. For example, 0.123 prints
                // as "12.3".
                s6 = ((double)sData.svData[i].mp1Rms * 100.0).ToString("0.0");
                // Closes the MP1 cell opened in the switch and adds CRLF, so the first part of
                // each row ends its own source line.
                sRtn += s6 + "</td>" + "\r\n";


                // After MP1, the short system name goes into its own cell, using the same prn
                // bounds as the label. A prn above all three bounds gets no cell here.
                if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                {
                    sRtn += "<td>GPS</td>";
                }
                else if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                {
                    sRtn += "<td>GLO</td>";
                }
                else if (sData.svData[i].prn <= Constant.PRN_COMPASS_START+Constant.PRN_COMPASS_NUM - 1)
                {
                    sRtn += "<td>COM</td>";
                }

                // Completeness against the whole file: complete epochs for this entry over
                // sData.numOfPossObsEpoch, as a whole percentage. A zero denominator prints "0",
                // not N/A as in the per-entry cells below.
                if (sData.numOfPossObsEpoch == 0)
                {
                    sRtn += "<td>0</td>";

                }
                else
                {
                    // The int cast truncates. For example, 2879 of 2880 is 99.97 and prints "99",
                    // so only a full match prints 100.
                    sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.numOfPossObsEpoch)).ToString() + "</td>";

                }


                // Adds completeness against this entry's own possible epochs, numOfCompleteEM over
                // numOfPossEM. The C and P codes each add one percentage cell, and D or S adds a
                // three-cell group. A zero numOfPossEM prints N/A instead of dividing.
                switch (Param.outputSentaceList)
                {
                    case "C":

                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            // For example, 2700 complete of 2880 possible is 93.75 and prints
                            // "93".
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }
                        break;

                    case "C,P":

                        // The first cell belongs to C; the second, below, repeats the same value
                        // for P.
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }

                        // The same test and value as the cell above, so both cells always match.
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }
                        break;

                    case "C,D":

                        // The single C cell comes first, then the three-cell group for D.
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }


                        // The group writes the percentage, numOfPossEM itself and the percentage
                        // again, each value preceded by a space. With numOfPossEM at zero the
                        // cells are "N/A", "0" and "N/A".
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td> " + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> N/A</td> ";
                        }
                        else
                        {
                            // The (double) cast in the third value leaves it unchanged, because
                            // 100.0 already makes the division floating point. All three cells of
                            // a row therefore show the same truncated percentage as the first.
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>" + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> " + ((int)(100.0 * sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM)).ToString() + "</td> ";
                        }


                        break;

                    case "C,S":

                        // Same cells as "C,D", in the same order.
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }

                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td> " + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> N/A</td> ";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>" + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> " + ((int)(100.0 * sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM)).ToString() + "</td> ";
                        }
                        break;

                    case "C,P,D":

                        // Two single percentage cells for C and P, then the three-cell group;
                        // "C,P,S" below writes identical text.
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td> " + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> N/A</td> ";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>" + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> " + ((int)(100.0 * sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM)).ToString() + "</td> ";
                        }


                        break;

                    case "C,P,S":

                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td>";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>";
                        }
                        if (sData.svData[i].numOfPossEM == 0)
                        {
                            sRtn += "<td>N/A</td> " + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> N/A</td> ";
                        }
                        else
                        {
                            sRtn += "<td>" + ((int)(100.0 * sData.svData[i].numOfCompleteEM / sData.svData[i].numOfPossEM)).ToString() + "</td>" + "  <td> " + sData.svData[i].numOfPossEM.ToString() + "</td>" + "  <td> " + ((int)(100.0 * sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM)).ToString() + "</td> ";

                        }
                        break;

                               
                }



                // The eight extended cells are appended only in this mode. This branch is also
                // where each row's </tr> and trailing CRLF are written.
                if (Param.showExtendInfo)
                {
                    // A zero possible-L2 count prints N/A for the actual L2 count and the L2
                    // percentage.
                    if (sData.svData[i].numOfPossL2 == 0)
                    {
                        s3 = "N/A";
                        s5 = "N/A";
                    }
                    else
                    {
                        s3 = sData.svData[i].numOfActualL2.ToString();
                        // Same scaling as the L1 ratio; for example, 1800 of 2000 gives "90.0".
                        s5 = (100.0 * sData.svData[i].numOfActualL2 / sData.svData[i].numOfPossL2).ToString("0.0");
                    }
                    // Under the L2 headers s3 carries the possible L2 count and s4 the actual
                    // one, in place of the L1 percentage it held in the cells above.
                    s4 = s3;
                    // The possible count is printed even when it is zero, so that cell shows "0"
                    // beside two N/A cells.
                    s3 = sData.svData[i].numOfPossL2.ToString();
                    // Slip count times sData.dt, to one decimal; 3 slips with dt 30 give "90.0".
                    s7 = ((double)sData.svData[i].numOfSlipsAboveEM * sData.dt).ToString("0.0");
                    // This uses the same scaling as MP1, so for example 0.054 prints as "5.4".
                    s8 = ((double)sData.svData[i].mp2Rms * 100.0).ToString("0.0");
                    // Elevations are stored in degrees. For example, 45.5 prints as "45.5".
                    s9 = ((double)sData.svData[i].minElev).ToString("0.0");
                    // Maximum and mean elevation use the same one-decimal format as the minimum.
                    s10 = ((double)sData.svData[i].maxElev).ToString("0.0");
                    s11 = ((double)sData.svData[i].aveElev).ToString("0.0");
                    // The three clauses share one test, numOfCompleteEM over numOfPossEM below
                    // Param.dataComThreshold, and differ only in the upper prn bound. The row is
                    // flagged when the prn is within any bound and the fraction is low. The
                    // threshold is compared with a fraction, not a percentage: 2700/2880 = 0.9375
                    // is flagged for 0.95. Both operands are doubles, so a zero numOfPossEM gives
                    // NaN or infinity and the test is false.
                    if (((sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1 && ((double)sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM < Param.dataComThreshold)) || (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1 && ((double)sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM < Param.dataComThreshold)) || (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1 && ((double)sData.svData[i].numOfCompleteEM / (double)sData.svData[i].numOfPossEM < Param.dataComThreshold))))
                    {
                        // Low completeness marks all eight extended cells with warningtd.
                        sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td class=\"warningtd\">" + s4 + "</td>" + "  <td class=\"warningtd\">" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td class=\"warningtd\">" + s8 + "</td>" + "  <td class=\"warningtd\">" + s9 + "</td>" + "  <td class=\"warningtd\">" + s10 + "</td>" + "  <td class=\"warningtd\">" + s11 + "</td>" + "</tr>" + "\r\n";
                    }
                    else
                    {
                        // Otherwise only the possible-L2 cell and the slip-seconds cell can be
                        // marked, by the slip tests that follow for each system.
                        if (sData.svData[i].prn <= Constant.PRN_GPS_START + Constant.PRN_GPS_NUM - 1)
                        {
                            // GPS is flagged when numOfSlipsAboveEM exceeds Param.slipThreshold,
                            // else when numOfIodSlipAboveEM does, else when the slip seconds
                            // exceed Param.changeEpoch. All three outcomes mark the same two
                            // cells.
                            if (sData.svData[i].numOfSlipsAboveEM > Param.slipThreshold)
                            {
                                sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";
                            }
                            else
                            {
                                // This check on numOfIodSlipAboveEM appears only for GPS and uses
                                // the same slipThreshold as the plain slip count.
                                if (sData.svData[i].numOfIodSlipAboveEM > Param.slipThreshold)
                                {
                                    sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";

                                }
                                else
                                {
                                    // Compares the unrounded product behind s7. With dt 30 and
                                    // changeEpoch 60, 3 slips (90) are flagged and 2 slips (60)
                                    // are not, since the test is strict.
                                    if (sData.svData[i].numOfSlipsAboveEM * sData.dt > Param.changeEpoch)
                                    {
                                        sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";

                                    }
                                    else
                                    {
                                        // No test tripped, so all eight cells are plain.
                                        sRtn = sRtn + "<td>" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td>" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";

                                    }
                                }
                            }
                        }
                        else
                        {
                            // GLONASS uses the GPS tests except the numOfIodSlipAboveEM check:
                            // slip count first, then slip seconds.
                            if (sData.svData[i].prn <= Constant.PRN_GLONASS_START + Constant.PRN_GLONASS_NUM - 1)
                            {
                                if (sData.svData[i].numOfSlipsAboveEM > Param.slipThreshold)
                                {
                                    sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";
                                }
                                else
                                {
                                    // Same strict comparison of count times dt against
                                    // Param.changeEpoch as for GPS.
                                    if (sData.svData[i].numOfSlipsAboveEM * sData.dt > Param.changeEpoch)
                                    {
                                        sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";

                                    }
                                    else
                                    {
                                        // Unflagged GLONASS rows get eight plain cells.
                                        sRtn = sRtn + "<td>" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td>" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";
                                    }
                                }
                            }
                            else
                            {
                                // COMPASS mirrors GLONASS. A prn above this bound, which the
                                // completeness test above cannot flag, gets no extended cells and
                                // no closing tag.
                                if (sData.svData[i].prn <= Constant.PRN_COMPASS_START + Constant.PRN_COMPASS_NUM - 1)
                                {
                                    if (sData.svData[i].numOfSlipsAboveEM > Param.slipThreshold)
                                    {
                                        sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";

                                    }
                                    else
                                    {
                                        // Same slip-seconds test as the other systems.
                                        if (sData.svData[i].numOfSlipsAboveEM * sData.dt > Param.changeEpoch)
                                        {
                                            sRtn = sRtn + "<td class=\"warningtd\">" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td class=\"warningtd\">" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";
                                        }
                                        else
                                        {
                                            // Unflagged COMPASS rows get eight plain cells.
                                            sRtn = sRtn + "<td>" + s3 + "</td>" + "  <td>" + s4 + "</td>" + "  <td>" + s5 + "</td>" + "  <td>" + s7 + "</td>" + "  <td>" + s8 + "</td>" + "  <td>" + s9 + "</td>" + "  <td>" + s10 + "</td>" + "  <td>" + s11 + "</td>" + "</tr>" + "\r\n";

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Every path through the loop body reaches this increment, including rows whose
                // prn matched no system.
                i++;
 
            }
            //生成结束标记
            sRtn += "</table>";

            //生成报告制作信息
            sRtn = sRtn + "<table align=center>" + "  <tr>" + "    <td>" + "<div class=\"createdby\">" + "    报告制作时间" + DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss") + "  " + "    <a target=\"_blank\" href=\"\"></a>      " + "</div>" + "</td>";
            // Closes the credit table opened above. Its one cell holds DateTime.Now in local time,
            // as year, month and day with Chinese unit characters and a 24-hour clock, followed by
            // an anchor whose href is empty.
            sRtn = sRtn + "  </tr>" + "  </table>";
            //结束标记
            sRtn += "</body>" + "\r\n" + "</html>" + "\r\n";
            // The page is returned whole, ending with </body> and </html>, each followed by CRLF.
            return sRtn;
        }
    }
}
