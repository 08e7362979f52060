/*
 * Migrates a saved bandpass or bandstop design into a designed Filter. The design is a
 * comma-separated text file with a fixed line layout. Migrate20BandpassOrBandstopDesignFiles
 * drives the work: it checks the version, then calls one reader per setting. Each reader opens the
 * file anew and skips to its own fixed line, so the readers share no stream state. Only the pole
 * count must be read first, because the center frequency and gain readers take it as their stage
 * count. Each handled failure becomes a message and a false return; on success FilterDesigner
 * builds the filter.
 */
using System;
using System.Globalization;
using System.IO;
using FilterPro.BusinessLayer.Exceptions;
using FilterPro.BusinessLayer.FilterDesign;
using FilterPro.Common;
using FilterPro.Common.Enumerations;

namespace FilterPro.BusinessLayer.DesignMigration
{
    /// <summary>
    /// Migrates existing Bandpass or Bandstop designs to new format.
    /// </summary>
    public class MigrateBandpassOrBandstop : MigrationBase
    {
        /// <summary>
        /// Fills its values from the first line of the file only: the version from field 0, the
        /// pole count from field 1 and the cursor frequency from field 4. Fields 2 and 3 are not
        /// read. A present field that does not parse raises ValueParseException carrying the
        /// offending text, which the caller turns into its message.
        /// </summary>
        private void GetProductVersionPolesCursorFreqFilterTopology(string filePath, ref int version, ref int poles, ref double cursorFreq, ref FilterTopology fTopology)
        {
            StreamReader reader = new StreamReader(filePath);

            string firstLine = reader.ReadLine();
            reader.Close();
            string[] parts = firstLine.Split(',');
            //Version
            string versionS = parts[0].Replace("\"", "");
            if (!int.TryParse(versionS, out version))
            {
                throw new ValueParseException(Properties.Resources.EXC_VERSION_INFORMATION_DESIGN_FILE, versionS);
            }
            // The poles and cursor fields are parsed without stripping quotes, unlike the version
            // field; the cursor, like the other numbers of the file, with the invariant culture.
            if (!int.TryParse(parts[1], out poles))
            {
                throw new ValueParseException(Properties.Resources.EXC_NO_OF_POLES_DESIGN_FILE, parts[1]);
            }
            if (!double.TryParse(parts[4], NumberStyles.Float, CultureInfo.InvariantCulture, out cursorFreq))
            {
                throw new ValueParseException(Properties.Resources.EXC_CURSOR_FREQUENCY_DESIGN_FILE, parts[4]);
            }
            //This app is supposed to be only for multiple feedback topology
            fTopology = FilterTopology.MultipleFeedback; //On paper, 1 is given for Multiple Feed Back
        }
        //CenterFreq1,CenterFreq2,CenterFrew3
        private bool GetCenterFrequency(string filePath, ref double centerFreq, int stages)
        {
            try
            {
                StreamReader reader = new StreamReader(filePath);
                for (int i = 1; i <= 15; i++)
                {
                    reader.ReadLine();
                }
                double[] cFreq = new double[stages];
                string[] line = new string[stages];
                for (int i = 0; i < stages; i++)
                {
                    //For tripple bandpass, center frequency of stages start at 16th line
                    line[i] = reader.ReadLine();
                }
                reader.Close();
                for (int i = 0; i < stages; i++)
                {
                    string[] parts = line[i].Split(',');
                    string cf = parts[0].Replace("\"", "");
                    // Units are stripped case-insensitively: "1.5kHz" becomes 1.5KHZ, then 1.5K;
                    // the K then sets the multiplier, giving 1.5 × 1000 = 1500 Hz.
                    cf = cf.ToUpperInvariant().Replace("HZ", "");
                    double mul = 1;
                    // IndexOf > 0 treats K as a multiplier only after at least one character; a
                    // leading K stays in the text and makes the parse fail.
                    if (cf.ToUpperInvariant().IndexOf("K", StringComparison.Ordinal) > 0)
                    {
                        cf = cf.ToUpperInvariant().Replace("K", "");
                        mul = 1000;
                    }
                    cFreq[i] = double.Parse(cf, CultureInfo.InvariantCulture) * mul;
                }
                centerFreq = 0;
                for (int i = 0; i < stages; i++)
                {
                    centerFreq = centerFreq + cFreq[i];
                }
                // Plain mean of the stages: 1000 and 1200 Hz give 1100 Hz. With zero stages the
                // division is 0.0 / 0 and yields NaN, not an exception.
                centerFreq = centerFreq / stages;
            }
            catch (Exception ex)
            {
                throw new DesignMigrationException(Properties.Resources.EXC_DESIGNMIGRATION_CANNOT_GET_CENTER_FREQUENCY, ex);
            }
            return true;
        }
        //ResponseTybe Butterworth
        private bool GetResponseTypeFromBandPassOrBandStopDesignFile(string filePath, ref FilterResponse rType)
        {
            StreamReader reader = new StreamReader(filePath);
            reader.ReadLine();
            string responseType = reader.ReadLine().Replace("\"", "");
            for (int i = 1; i <= 12; i++)
            {
                reader.ReadLine();
            }
            reader.Close();
            switch (responseType)
            {
                case "Butterworth":
                    rType = FilterResponse.Butterworth;
                    return true;
                default:
                    throw new UnknownFilterResponseTypeException(responseType);
            }
        }
        private bool GetQ(string filePath, ref double Q)
        {
            StreamReader reader = new StreamReader(filePath);
            for (int i = 1; i <= 25; i++)
            {
                reader.ReadLine();
            }
            string line = reader.ReadLine();
            reader.Close();
            Q = double.Parse(line.Replace("\"", ""), CultureInfo.InvariantCulture);
            return true;
        }
        //Total Gain
        private bool GetGainFromBandPassOrBandStopDesignFile(string filePath, ref double totalGain, int numberOfPoles)
        {
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    for (int i = 1; i <= 7; i++)
                    {
                        reader.ReadLine();
                    }
                    // Integer halving rounded up: the caller passes the doubled pole count, so a
                    // file value of 3 arrives as 6 and (6 + 1) / 2 = 3 stages are read.
                    int stage = (numberOfPoles + 1) / 2;
                    double[] gain = new double[stage];
                    for (int i = 0; i < stage; i++)
                    {
                        string line = reader.ReadLine();
                        string[] parts = line.Split(',');
                        string gainS = parts[2].Replace("\"", "");
                        double g;
                        if (string.IsNullOrEmpty(gainS))
                        {
                            gain[i] = 1;
                        }
                        else if(double.TryParse(gainS, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
                        {
                            gain[i] = g;
                        }
                        else
                        {
                            throw new ValueParseException(string.Format(CultureInfo.InvariantCulture,Properties.Resources.EXC_VALUE_PARSE_GAIN_1,gainS), gainS);
                        }
                    }
                    // Product of the stage gains: 2, empty and 1.5 give 2 × 1 × 1.5 = 3.
                    totalGain = 1;
                    for (int i = 0; i < stage; i++)
                    {
                        totalGain = totalGain * gain[i];
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DesignMigrationException(ex.Message, ex);
            }
            return true;
        }
        
        /// <summary>
        /// On a handled failure, sets message and returns false with partialFilter left as passed;
        /// on success, stores the designed filter and returns true. Exceptions from the final
        /// design step are not caught here.
        /// </summary>
        public bool Migrate20BandpassOrBandstopDesignFiles(string filePath, ref string message, ref Filter partialFilter)
        {
            int productVersion = 0;
            int poles = 0;
            double cursorFreq = 0;
            double fo = 0;
            double Q = 0;
            double f1;
            FilterTopology filterTopology;
            try
            {
                filterTopology = FilterTopology.Unknown;
                GetProductVersionPolesCursorFreqFilterTopology(filePath,ref productVersion,ref poles,ref cursorFreq,ref filterTopology);
                // The file's pole count is doubled before use: a file value of 2 gives 4 poles for
                // FilterSpec and 4 / 2 = 2 center-frequency lines to read.
                poles = poles*2;
            }
            catch (ValueParseException ex)
            {
                message = ex.Message;
                return false;
            }
            // Only this exact version value is migrated; any other is reported through the
            // version-not-supported message with the number read.
            if (productVersion != 2000017)
            {
                message = string.Format(CultureInfo.InvariantCulture,Properties.Resources.DESIGNMIGRATION_FILE_VERSION_NOT_SUPPORTED, productVersion);
                return false;
            }
            //Filter Type
            FilterType filterType;
            try
            {
                filterType = GetFilterType(filePath);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }
            FilterResponse response = FilterResponse.Butterworth;
            try
            {
                response = FilterResponse.Butterworth;
                GetResponseTypeFromBandPassOrBandStopDesignFile(filePath, ref response);
            }
            catch (UnknownFilterResponseTypeException ex)
            {
                message = ex.Message;
                return false;
            }
            try
            {
                // poles / 2 undoes the doubling, so one center-frequency line is read per stage.
                GetCenterFrequency(filePath, ref fo, poles / 2);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }
            try
            {
                GetQ(filePath, ref Q);
                // Guards the division below; throwing inside this try sends the zero-Q case
                // through the same catch as parse errors. f1 = fo / Q, so fo 1000 Hz and Q 10 give
                // 100 Hz, the bandwidth.
                if (Q == 0)
                {
                    throw new DesignMigrationException(Properties.Resources.EXC_DESIGNMIGRATION_CANNOT_MIGRATE_Q_IS_0);
                }
                f1 = fo / Q;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            double totalGain = 0;
            try
            {
                GetGainFromBandPassOrBandStopDesignFile(filePath, ref totalGain, poles);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }
            // f receives the capacitor series and g the resistor series. Both start at Exact,
            // which stays if a code falls outside the handled cases.
            StandardValuePrefferedValueSeries f, g;
            try
            {
                f = StandardValuePrefferedValueSeries.Exact;
                g = StandardValuePrefferedValueSeries.Exact;
                GetStandardValuePreferredValueSeriesFromBandpassAndBandstopDesignFile(filePath,ref f,ref g);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }
            var fs = new FilterSpec(totalGain, poles, true, 0, 0, fo,-3, 0, 0, cursorFreq, f1, 0, 0, 0);
            // The resistor series g is passed before the capacitor series f.
            var designer = new FilterDesigner(filterType, response, filterTopology, fs, g, f);
            partialFilter = designer.DesignActiveFilter();
            return true;
        }

        private bool GetStandardValuePreferredValueSeriesFromBandpassAndBandstopDesignFile(string filePath, ref StandardValuePrefferedValueSeries capStdVal, ref StandardValuePrefferedValueSeries resStdVal)
        {
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        reader.ReadLine();
                    }
                    string line = reader.ReadLine();
                    string[] parts = line.Split(',');
                    string cap = parts[0].Replace("\"", "");
                    string res = parts[1].Replace("\"", "");
                    int capInt = 0;
                    int resInt = 0;
                    if (int.TryParse(cap, out capInt))
                    {
                        switch (capInt)
                        {
                            case 0:
                                capStdVal = StandardValuePrefferedValueSeries.E6;
                                break;
                            case 1:
                                capStdVal = StandardValuePrefferedValueSeries.E12;
                                break;
                            case 2:
                                capStdVal = StandardValuePrefferedValueSeries.E24;
                                break;
                        }
                    }
                    else
                    {
                        throw new ValueParseException(Properties.Resources.EXC_VALUE_PARSE_CAPACITOR_1, cap);
                    }
                    if (int.TryParse(res, out resInt))
                    {
                        switch (resInt)
                        {
                            // For resistors, code 0 maps to Exact, while for capacitors it maps to E6.
                            case 0:
                                resStdVal = StandardValuePrefferedValueSeries.Exact;
                                break;
                            case 1:
                                resStdVal = StandardValuePrefferedValueSeries.E12;
                                break;
                            case 2:
                                resStdVal = StandardValuePrefferedValueSeries.E24;
                                break;
                            case 3:
                                resStdVal = StandardValuePrefferedValueSeries.E48;
                                break;
                            case 4:
                                resStdVal = StandardValuePrefferedValueSeries.E96;
                                break;
                            case 5:
                                resStdVal = StandardValuePrefferedValueSeries.E192;
                                break;
                        }
                    }
                    else
                    {
                        throw new ValueParseException(Properties.Resources.EXC_VALUE_PARSE_RESISTOR_1, res);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DesignMigrationException(ex.Message, ex);
            }
            return true;
        }
    }
}
