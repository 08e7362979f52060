using System;
using System.Linq;
using System.IO;
using FilterPro.Common;
using FilterPro.BusinessLayer.FilterDesign;
using FilterPro.Common.Enumerations;
using FilterPro.BusinessLayer.Exceptions;
using FilterPro.BusinessLayer.Properties;
using System.Globalization;

namespace FilterPro.BusinessLayer.DesignMigration
{
    /// <summary>
    /// This class contains all necessary methods to parse a formatted 2.0 filter design 
    /// file so that everything can be migrated to the 3.0 format.
    /// </summary>
    public class MigrateLowpassOrHighpass : MigrationBase
    {
        /// <summary>
        /// Reads the version, the filter parameters and the filter topology from a .csv file
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="version">Where to place the version.</param>
        /// <param name="poles">Where to place the number of poles</param>
        /// <param name="cutOffFreq">Where to place the cut off frequency.</param>
        /// <param name="r1Seed">Where to place the R1 seed value.</param>
        /// <param name="cursorFreq">Where to place the cursor frequency.</param>
        /// <param name="fTopology">Where to place the filter topology.</param>
        private void GetProductVersionPolesCutOffFreqCursorFreqR1SeedFilterTopology(string filePath, ref int version, ref int poles, ref double cutOffFreq, ref double r1Seed, ref double cursorFreq, ref FilterTopology fTopology)
        {

            // Every failure below, including IO errors and a short header row, is rethrown as a
            // DesignMigrationException so the caller only has to catch that one type.
            try
            {
                // The file is opened once here just for its first row and again below for the
                // topology row, so each read starts at the top of the file.
                System.IO.StreamReader sr = new System.IO.StreamReader(filePath);
                string line = sr.ReadLine();
                sr.Close();

                // The header row must hold at least five comma-separated cells, or indexing into
                // splitString throws IndexOutOfRangeException, which the outer catch wraps.
                string[] splitString = line.Split(new char[] { ',' });

                // Check if version info can be parsed
                if (!int.TryParse(splitString[0].Replace("\"",""), out version))
                    throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_CANNOT_PARSE_VERSION_INFORMATION);

                // Get and check the number of poles
                if (!int.TryParse(splitString[1], out poles))
                    throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_CANNOT_PARSE_NUMBER_OF_POLES);

                // Get and check the cut off frequency
                if (!double.TryParse(splitString[2], NumberStyles.Float, CultureInfo.InvariantCulture, out cutOffFreq))
                    throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_CANNOT_PARSE_CUTOFF_FREQUENCY);

                // Get and check the R1 seed
                if (!double.TryParse(splitString[3], NumberStyles.Float, CultureInfo.InvariantCulture, out r1Seed))
                    throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_CANNOT_PARSE_R1_SEED);

                // Get and check the cursor frequency
                if (!double.TryParse(splitString[4], NumberStyles.Float, CultureInfo.InvariantCulture, out cursorFreq))
                    throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_CANNOT_PARSE_CURSOR_FREQUENCY);

                ////////////////////////////////////////////////
                // Get the filter topology
                ////////////////////////////////////////////////
                int topology;
                // Skips lines 1 to 5 so that the sixth line of the file is the one read next.
                int currentLine = 1;
                string lineToParse = string.Empty;
                using (sr = new System.IO.StreamReader(filePath))
                {
                    while (currentLine < 6)
                    {
                        sr.ReadLine();
                        ++currentLine;
                    }

                    lineToParse = sr.ReadLine();
                }
                
                // This line looks like "2,FILTER TOPOLOGY"
                if (!string.IsNullOrEmpty(lineToParse))
                {
                    // Only the first character is read, so topology codes must be a single digit;
                    // "2,FILTER TOPOLOGY" gives 2.
                    string strTop = lineToParse[0].ToString();
                    if (int.TryParse(strTop, out topology))
                    {
                        // A digit other than 0, 1 or 2, or a non-digit first character, leaves
                        // fTopology at the value the caller passed in, with no error.
                        if (topology == 0) fTopology = FilterTopology.MultipleFeedback;
                        else if (topology == 1) fTopology = FilterTopology.SallenKey;
                        else if (topology == 2) fTopology = FilterTopology.DifferentialMF;
                    }
                }
                else
                {
                    // Reached when the sixth line is empty or the file has fewer than six lines,
                    // because ReadLine returns null at end of file.
                    throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_CANNOT_PARSE_FILTER_TOPLOGY);
                }
            }
            catch (Exception ex)
            {
                // This also wraps DesignMigrationExceptions thrown above, so they arrive nested
                // one level deep with the same message.
                throw new DesignMigrationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Migrates lowpass or highpass 2.0 design files to the 3.0 format.
        /// </summary>
        /// <param name="filePath">The path to the file to migrate in.</param>
        /// <param name="message">Holds information about the success or any errors while migrating.</param>
        /// <param name="partialFilter">Holds the partial filter design results.</param>
        /// <returns>True if the migration of the design file was a success; False will cause the migration to abort.</returns>
        public bool Migrate20LowpassOrHighpassDesignFiles(string filePath, ref string message, ref Filter partialFilter)
        {
            // These defaults are overwritten by the header read; if it fails, the method returns
            // before any of them is used.
            int version = 0, poles = 0;
            double cutOffFreq = 0, r1Seed = 0, cursorFreq = 0;
            // The topology is left as SallenKey whenever the topology digit is not recognised.
            FilterTopology fTopology = FilterTopology.SallenKey;

            // Check every cell of the header and all filter parameters
            try
            {
                // The header must be read first because the version check and the stage count used
                // by the gain read both depend on it.
                GetProductVersionPolesCutOffFreqCursorFreqR1SeedFilterTopology(filePath, ref version, ref poles, ref cutOffFreq, ref r1Seed, ref cursorFreq, ref fTopology);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }

            // Check if this is a compatible 2.0 file
            if (version != 2000017)
            {
                message = string.Format(CultureInfo.InvariantCulture, Resources.DESIGNMIGRATION_FILE_VERSION_NOT_SUPPORTED, version);
                return false;
            }

            ////////////////////////////////////////////////
            // Get the filter type
            ////////////////////////////////////////////////
            FilterType type;
            try
            {
                type = GetFilterType(filePath);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }                

            
            ////////////////////////////////////////////////
            // Get the filter response type and ripple
            ////////////////////////////////////////////////
            FilterResponse response;
            double ripple = 0;

            try
            {
                // Butterworth is only a placeholder so that response is definitely assigned; the
                // call below either overwrites it or throws.
                response = FilterResponse.Butterworth;
                GetResponseTypeAndRippleFromLowpassOrHighpassDesignFile(filePath, ref response, ref ripple);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }

            ////////////////////////////////////////////////
            // Get the gain
            ////////////////////////////////////////////////
            double gain = 0;
            try
            {
                // The gain read depends on poles, so it has to run after the header has been
                // parsed.
                GetGainFromLowpassOrHighpassDesignFile(filePath, ref gain, poles);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }

            ////////////////////////////////////////////////
            // Get the standard value preferred value series
            ////////////////////////////////////////////////
            StandardValuePrefferedValueSeries capStdVal, resStdVal;
            try
            {

                // Exact is the fallback for both series; an unrecognised code leaves it in place.
                capStdVal = StandardValuePrefferedValueSeries.Exact;
                resStdVal = StandardValuePrefferedValueSeries.Exact;
                GetStandardValuePreferredValueSeriesFromLowpassOrHighpassDesignFile(filePath, ref capStdVal, ref resStdVal);
            }
            catch (DesignMigrationException ex)
            {
                message = ex.Message;
                return false;
            }


            ////////////////////////////////////////////////
            // Build a filter with all necessary parameters
            ////////////////////////////////////////////////
            FilterSpec specs = new FilterSpec(gain, poles, true, ripple, cutOffFreq, 0, -3, 0, 0, cursorFreq, 0, 0, 0, 0);

            ////////////////////////////////////////////////
            // Design the filter
            ////////////////////////////////////////////////
            FilterDesigner designer = new FilterDesigner(
                type,
                response,
                fTopology,
                specs,
                resStdVal,
                capStdVal);

            // Design exceptions are not caught here, so they propagate to the caller instead of
            // being turned into a false result and a message.
            partialFilter = designer.DesignActiveFilter();

            return true;
        }

        /// <summary>
        /// Gets the standard value and preferred value series from design file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="capStdVal">The capacitor standard value preferred value series.</param>
        /// <param name="resStdVal">The resistor standard value preferred value series.</param>
        /// <returns>True if the operation succeeded; False otherwise.</returns>
        private bool GetStandardValuePreferredValueSeriesFromLowpassOrHighpassDesignFile(string filePath,
            ref StandardValuePrefferedValueSeries capStdVal,
            ref StandardValuePrefferedValueSeries resStdVal)
        {
            // Any failure, including a missing second cell, is wrapped as a
            // DesignMigrationException.
            try
            {
                // Open and read .CSV file
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filePath))
                {
                    // Read first 4 lines
                    for (int counter = 1; counter <= 4; ++counter)
                        sr.ReadLine();

                    // Read in standard value series and pick out specific line
                    string line = sr.ReadLine();
                    // This is the fifth line of the file; the capacitor code is its first cell and the
                    // resistor code its second.
                    string[] splitString = line.Split(new char[] { ',' });

                    string strCapStdVal = splitString[0].Replace("\"","");
                    string strResStdVal = splitString[1].Replace("\"", "");
                
                    int intCapStdVal = 0;
                    int intResStdVal = 0;

                    if (int.TryParse(strCapStdVal, out intCapStdVal))
                    {
                        // The capacitor codes 0, 1 and 2 map to E6, E12 and E24; any other integer
                        // leaves capStdVal unchanged.
                        if (intCapStdVal == 0) capStdVal = StandardValuePrefferedValueSeries.E6;
                        else if (intCapStdVal == 1) capStdVal = StandardValuePrefferedValueSeries.E12;
                        else if (intCapStdVal == 2) capStdVal = StandardValuePrefferedValueSeries.E24;
                    }
                    else
                    {
                        throw new ValueParseException(string.Format(CultureInfo.InvariantCulture, 
                            Resources.EXC_VALUE_PARSE_CAPACITOR_1, strCapStdVal), strCapStdVal);
                    }

                    if (int.TryParse(strResStdVal, out intResStdVal))
                    {
                        // The resistor codes are 0 to 5 and, unlike the capacitor codes, 0 means Exact;
                        // any other integer leaves resStdVal unchanged.
                        if (intResStdVal == 0) resStdVal = StandardValuePrefferedValueSeries.Exact;
                        else if (intResStdVal == 1) resStdVal = StandardValuePrefferedValueSeries.E12;
                        else if (intResStdVal == 2) resStdVal = StandardValuePrefferedValueSeries.E24;
                        else if (intResStdVal == 3) resStdVal = StandardValuePrefferedValueSeries.E48;
                        else if (intResStdVal == 4) resStdVal = StandardValuePrefferedValueSeries.E96;
                        else if (intResStdVal == 5) resStdVal = StandardValuePrefferedValueSeries.E192;
                    }
                    else
                    {
                        throw new ValueParseException(string.Format(CultureInfo.InvariantCulture,
                            Resources.EXC_VALUE_PARSE_RESISTOR_1, strResStdVal), strResStdVal);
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
        /// Gets the gain from lowpass or highpass filter design file.
        /// </summary>
        /// <param name="filePath">The path to the design file.</param>
        /// <param name="totalGain">The total gain or the filter.</param>
        /// <param name="numberOfPoles">The amount of poles the filter has.</param>
        /// <returns>True if the operation succeeded; False otherwise.</returns>
        private bool GetGainFromLowpassOrHighpassDesignFile(string filePath, ref double totalGain, int numberOfPoles)
        {
            try
            {
                // Open and read .CSV file
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filePath))
                {
                    // Read first 7 lines
                    for (int counter = 1; counter <= 7; ++counter)
                        sr.ReadLine();

                    // Determing how many lines to read
                    int stageAmount = (numberOfPoles + 1) / 2;

                    // Read in gain and pick out specific line
                    double[] gain = new double[stageAmount];
                
                    // The rows start at line 8 of the file, and the gain is in the third cell of each
                    // row.
                    for (int counter = 0; counter < stageAmount; ++counter)
                    {
                        string line = sr.ReadLine();
                        string[] splitString = line.Split(new char[] { ',' });

                        string gainAsString = splitString[2].Replace("\"","");
                        double gainAsDouble;

                        // A blank gain cell counts as unity gain, so it leaves the product unchanged.
                        if (string.IsNullOrEmpty(gainAsString))
                        {
                            gain[counter] = 1;
                        }
                        else if (double.TryParse(gainAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out gainAsDouble))
                        {
                            gain[counter] = gainAsDouble;
                        }
                        else
                        {
                            throw new ValueParseException(string.Format(CultureInfo.InvariantCulture,
                                Resources.EXC_VALUE_PARSE_GAIN_1, gainAsString), gainAsString);
                        }
                    }

                    // The total gain is the product of the stage gains; for example, 2, 1.5 and blank
                    // give 2 × 1.5 × 1 = 3.
                    totalGain = 1;
                    for (int counter = 0; counter < stageAmount; ++counter)
                    {
                        totalGain = totalGain * gain[counter];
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
        /// Gets the response type and ripple of lowpass or highpass design file.
        /// </summary>
        /// <param name="filePath">The path to the design file.</param>
        /// <param name="rType">The filter reponse type.</param>
        /// <param name="ripple">The filter ripple.</param>
        /// <returns>True if the operation succeeded; False otherwise.</returns>
        private bool GetResponseTypeAndRippleFromLowpassOrHighpassDesignFile(string filePath, ref FilterResponse rType, ref double ripple) 
        {
            // Any failure, including a file too short for ReadLine to return text, surfaces as a
            // DesignMigrationException.
            try
            {
                // The response name is on line 2 and the ripple on line 15, after skipping 12
                // lines.
                string sResponse, ripText;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filePath))
                {
                    // Skip first line
                    sr.ReadLine();

                    // Read in response type
                    sResponse = sr.ReadLine().Replace("\"",""); ;

                    // Skip lines
                    for (int counter = 1; counter <= 12; ++counter)
                        sr.ReadLine();

                    // Read in ripple
                    ripText = sr.ReadLine().Replace("\"",""); ;
                }

                // Transform response type string to FilterResponse value
                ripple = 0;
                // The comparison is exact and case-sensitive, so any spelling or spacing
                // difference falls to the default case.
                switch (sResponse)
                {
                    case "Butterworth":
                        rType = FilterResponse.Butterworth;
                        ripple = 0;
                        break;

                    case "Bessel":
                        rType = FilterResponse.Bessel;
                        ripple = 0;
                        break;

                    // The file spells this "Chebychev", while the enum values use "Chebyshev".
                    case "Chebychev":
                        double dRipTxt = 0;
                        if (double.TryParse(ripText, NumberStyles.Float, CultureInfo.InvariantCulture, out dRipTxt))
                        {
                            // A Chebyshev response with zero ripple is rejected rather than
                            // treated as Butterworth.
                            if (dRipTxt == 0.0d)
                                throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_RIPPLE_ZERO_FOR_CHEBYSHEV);

                            // An exact match to 0.5, 1, 2 or 3 dB selects a fixed-ripple table;
                            // any other value becomes a custom ripple that keeps the parsed
                            // number.
                            if (dRipTxt == 0.5d) rType = FilterResponse.Chebyshev05dB;
                            else if (dRipTxt == 1.0d) rType = FilterResponse.Chebyshev1dB;
                            else if (dRipTxt == 2.0d) rType = FilterResponse.Chebyshev2dB;
                            else if (dRipTxt == 3.0d) rType = FilterResponse.Chebyshev3dB;
                            else rType = FilterResponse.Chebyshev;

                            ripple = dRipTxt;
                        }
                        else
                        {
                            throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_UNKNOWN_RIPPLE);
                        }
                        break;

                    // The linear-phase and Gaussian cases keep ripple at the zero set above.
                    case "Linear Phase, 0.05":
                        rType = FilterResponse.LinearPhase_005;
                        break;

                    case "Linear Phase, 0.5":
                        rType = FilterResponse.LinearPhase_05;
                        break;

                    case "Gaussian 12dB":
                        rType = FilterResponse.TransitionalGaussianTo12dB;
                        break;

                    // Designs using the custom Fn&Q response cannot be migrated and abort with a
                    // message.
                    case "Custom Fn&Q":
                        throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_RESPONSE_TYPE_NOT_SUPPORTED_1);

                    default:
                        throw new DesignMigrationException(Resources.EXC_DESIGNMIGRATION_UNKNOWN_RESPONSE_TYPE);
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
