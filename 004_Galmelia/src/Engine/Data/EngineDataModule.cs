/*
 * Looks up a VAT rate through a COM engine for a country, tariff and date, and returns it as text.
 * The date arrives as an OLE Automation number and is split into day, month and year for the
 * engine. A negative rate from the engine yields an empty string instead of a number.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml.Xsl;

using Galmelia.Core;
using IvatServer;
using Galmelia.Core.Enums;

namespace Galmelia.Engine.Data
{
    public class EngineDataModule
    {
        public EngineDataModule()
        {
        }

        #region	COMMON METHODS

 
        public void GetVATPercentage(Country country, string tarif, double vatPercentageDate, out string vatPercentage)
        {
            IComIvatEngine engInterface = new ComIvatEngineClass();

            try
            {
                // The OLE Automation value counts days from the OLE base date, and its fraction is
                // a time of day that the lookup ignores.
                DateTime dateTime = DateTime.FromOADate(vatPercentageDate);

                double percentage;

                engInterface.GetActualVATRateForCountry(country.GetISOCode(), tarif, dateTime.Day, dateTime.Month, dateTime.Year, out percentage);

                if (percentage >= 0)
                {
                    // ToString uses the current culture, so the decimal separator follows the
                    // thread's culture.
                    vatPercentage = percentage.ToString();
                }
                else
                {
                    vatPercentage = String.Empty;
                }
            }
            finally
            {
                // Runs even when the lookup throws, so the COM object is released on every path.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(engInterface);
            }
        }
        #endregion
    }
}
