/*
 * Provides two value/text tables for the registration form. The first is a fixed list of US states
 * and the District of Columbia, valued by postal code. The second is a country list built once,
 * when the type is first used, from the framework's specific cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVEXOmni_SharedRegistration
{
    /// <summary>The lists of the register form: column 0 is the value, column 1 the text.</summary>
    public class clsStatesCountries
    {
        /// <summary>
        /// Ordered alphabetically by name, with the postal code as the value.
        /// </summary>
        public static readonly String[,] saStates =
        {
            { "AL", "Alabama" }, { "AK", "Alaska" }, { "AZ", "Arizona" }, { "AR", "Arkansas" }, { "CA", "California" },
            { "CO", "Colorado" }, { "CT", "Connecticut" }, { "DE", "Delaware" }, { "DC", "District of Columbia" },
            { "FL", "Florida" }, { "GA", "Georgia" }, { "HI", "Hawaii" }, { "ID", "Idaho" }, { "IL", "Illinois" },
            { "IN", "Indiana" }, { "IA", "Iowa" }, { "KS", "Kansas" }, { "KY", "Kentucky" }, { "LA", "Louisiana" },
            { "ME", "Maine" }, { "MD", "Maryland" }, { "MA", "Massachusetts" }, { "MI", "Michigan" }, { "MN", "Minnesota" },
            { "MS", "Mississippi" }, { "MO", "Missouri" }, { "MT", "Montana" }, { "NE", "Nebraska" }, { "NV", "Nevada" },
            { "NH", "New Hampshire" }, { "NJ", "New Jersey" }, { "NM", "New Mexico" }, { "NY", "New York" },
            { "NC", "North Carolina" }, { "ND", "North Dakota" }, { "OH", "Ohio" }, { "OK", "Oklahoma" }, { "OR", "Oregon" },
            { "PA", "Pennsylvania" }, { "RI", "Rhode Island" }, { "SC", "South Carolina" }, { "SD", "South Dakota" },
            { "TN", "Tennessee" }, { "TX", "Texas" }, { "UT", "Utah" }, { "VT", "Vermont" }, { "VA", "Virginia" },
            { "WA", "Washington" }, { "WV", "West Virginia" }, { "WI", "Wisconsin" }, { "WY", "Wyoming" }
        };

        /// <summary>The countries that the framework's region data knows, by English name.</summary>
        public static readonly String[,] saCountries = CreateCountries();

        /// <summary>
        /// Several cultures share one region (for example en-US and es-US), so keying by English
        /// name keeps one entry per country. SortedDictionary then orders the rows alphabetically
        /// by that name.
        /// </summary>
        static String[,] CreateCountries()
        {
            SortedDictionary<String, String> dicCountries = new SortedDictionary<String, String>();
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    // RegionInfo throws ArgumentException for a culture it cannot map to a region,
                    // and such cultures are skipped.
                    RegionInfo ri = new RegionInfo(ci.Name);
                    dicCountries[ri.EnglishName] = ri.TwoLetterISORegionName;
                }
                catch (ArgumentException) { }
            }

            // Sized after duplicates are removed. Column 0 takes the two-letter ISO code and
            // column 1 the English name, the same layout as saStates.
            String[,] saRet = new String[dicCountries.Count, 2];
            int i = 0;
            foreach (KeyValuePair<String, String> pair in dicCountries)
            {
                saRet[i, 0] = pair.Value;
                // i advances only after both columns of the row are filled.
                saRet[i++, 1] = pair.Key;
            }

            return saRet;
        }
    }
}
