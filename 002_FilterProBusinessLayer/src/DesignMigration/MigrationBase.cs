using System;
using System.IO;
using FilterPro.Common.Enumerations;
using FilterPro.BusinessLayer.Exceptions;
using FilterPro.BusinessLayer.Properties;

namespace FilterPro.BusinessLayer.DesignMigration
{
    /// <summary>
    /// class to handle design migration
    /// </summary>
    public class MigrationBase
    {
        #region Constructor(s)
        public MigrationBase()
        {
        }
        #endregion

        #region Method(s)

        /// <summary>
        /// Method to get the filter type of the given file
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns>filter type enum</returns>
        public static FilterType GetFilterType(string filePath)
        {
            // Every failure, including file and parse errors, is rethrown as a
            // DesignMigrationException carrying the inner message.
            try
            {
                //open the stream reader to the file
                StreamReader reader = new StreamReader(filePath);
                //read till line #22
                for (int i = 1; i <= 22; i++)
                {
                    // The filter type is stored on line 23 of the old design file, so the first 22
                    // lines are skipped; a shorter file yields null, which fails the parse below.
                    reader.ReadLine();
                }
                //read the line #23, this gives the filter type - type casting
                string filterType = reader.ReadLine();
                reader.Close();
                // Codes 0 to 3 map to lowpass, highpass, bandpass and bandreject; any other number
                // is rejected.
                int filterVal = -1;
                if (Int32.TryParse(filterType, out filterVal))
                {
                    if (filterVal == 0)
                    {
                        return FilterType.Lowpass;
                    }
                    else if (filterVal == 1)
                    {
                        return FilterType.Highpass;
                    }
                    else if (filterVal == 2)
                    {
                        return FilterType.Bandpass;
                    }
                    else if (filterVal == 3)
                    {
                        return FilterType.Bandstop;
                    }
                    else
                    {
                        throw new DesignMigrationException(Resources.DESIGNMIGRATION_LOWPASS_N_HIGHPASS_ARE_SUPPORTED);
                    }
                }
                else
                {
                    throw new DesignMigrationException(Resources.DESIGNMIGRATION_CANNOT_EXTRACT_FILTERTYPE);
                }

            }
            catch (Exception ex)
            {
                // Also wraps the exceptions thrown above, so those reach the caller with an extra
                // wrapper.
                throw new DesignMigrationException(ex.Message, ex);
            }
        }
        #endregion
    }
}
