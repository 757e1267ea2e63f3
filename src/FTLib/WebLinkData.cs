/*
 * Builds web links for one part, using entries supplied in WebLinks first and otherwise composing
 * a URL from the part number, ident codes and language. GetLink scans WebLinks for an entry whose
 * first element matches the requested type's LinkStr name. When no entry matches and
 * UseDefaultLinks is set, it picks a search key and passes it to LinkGenerator.GetxDKILink.
 * HasLink answers from WebLinks alone. The static LinkStr table ties the LinkType enum to the
 * names used in WebLinks and in GetLinkType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;


namespace FTLib
{
    /// <summary>
    /// Fields are public and mutable, so GetLink uses whatever values are set at the moment it is
    /// called.
    /// </summary>
    public class WebLinkData
    {

        /// <summary>
        /// Passed to GetxDKILink, which upper-cases it before the table lookup, so the default
        /// "ENUS" resolves to the us/en path segment.
        /// </summary>
        public string Lang = "ENUS";
        public string PartNumber = "";
        //Icode 2 Order = dKIIdentCode1, Material = dKIIdentCode2
        public string IdentCode1 = "";
        public string IdentCode2 = "";
        /// <summary>
        /// When false, GetLink returns null for any type that has no matching WebLinks entry,
        /// instead of building a URL.
        /// </summary>
        public bool UseDefaultLinks { get; set; } = true;
        /// <summary>
        /// Each entry is read as [type name, url], and entries shorter than two elements are
        /// skipped. Left null, GetLink skips the scan, while HasLink fails inside its try and
        /// returns false.
        /// </summary>
        public List<string[]> WebLinks { get; set; } = null;


        /// <summary>
        /// Stores the arguments as given without checks; a null lang later makes GetxDKILink fail
        /// inside its try and return an empty string.
        /// </summary>
        public WebLinkData(string lang, string part_nr, string ident1, string ident2)
        {
            Lang = lang;
            PartNumber = part_nr;
            IdentCode1 = ident1;
            IdentCode2 = ident2;

        }





        /// <summary>
        /// Check if a link is present
        /// </summary>
        /// <param name="linkType"></param>
        /// <returns></returns>
        public bool HasLink(LinkGenerator.LinkType linkType)
        {
            try
            {
                // SupportPortal, AddToOnlineBasket and NA have no LinkStr key, so the lookup
                // throws for them and the catch turns that into false.
                string linktype_str = LinkGenerator.LinkStr[linkType].ToUpper();
                foreach (string[] lc in WebLinks)
                {
                    if (lc.Length > 1 && lc[0].ToUpper() == linktype_str)
                    {
                        // Only the first entry matching the type is judged, so a later entry of
                        // the same type with a URL is not considered.
                        return !string.IsNullOrEmpty(lc[1]);
                    }
                }
            }
            catch (Exception) { }
            return false;
        }








        /// <summary>
        /// Get web link depending on type how the link is generated, either server,xDKI or default
        /// </summary>
        /// <param name="linkType"></param>
        /// <returns></returns>
        public string GetLink(LinkGenerator.LinkType linkType)
        {
            try
            {
                // The ContainsKey check lets types absent from LinkStr, such as SupportPortal, go
                // straight to the default link without throwing.
                if (WebLinks != null && LinkGenerator.LinkStr.ContainsKey(linkType))
                {
                    //try to get link from server data
                    string linktype_str = LinkGenerator.LinkStr[linkType].ToUpper();
                    foreach (string[] lc in WebLinks)
                    {
                        if (lc.Length > 1 && lc[0].ToUpper() == linktype_str)
                        {
                            // Returned as is, even when empty or null, so a matching entry blocks
                            // the default link; HasLink reports false for that same entry.
                            return lc[1];
                        }
                    }
                }

                //If we havent got link from server then fall back on default internal link
                if (UseDefaultLinks)
                {
                    string partnr = PartNumber;
                    // For Spareparts, any ident code replaces the part number even when a part
                    // number is present.
                    if (linkType == LinkGenerator.LinkType.Spareparts || string.IsNullOrWhiteSpace(partnr))
                    {
                        //For spareparts or if we dont have a partnumber, try first with IdentCode1 or IdentCode2
                        if (!string.IsNullOrWhiteSpace(IdentCode1)) partnr = IdentCode1;
                        if (!string.IsNullOrWhiteSpace(IdentCode2)) partnr = IdentCode2;
                        // Example: IdentCode1 "A" and IdentCode2 "B" give "A|B", while only
                        // IdentCode2 "B" gives "B". GetxDKILink later encodes the pipe as %7c.
                        // With neither code set, partnr keeps the part number.
                        if (!string.IsNullOrWhiteSpace(IdentCode1) && !string.IsNullOrWhiteSpace(IdentCode2)) partnr = IdentCode1 + "|" + IdentCode2;
                    }
                    // With no part number and no ident codes, nothing is built and the method
                    // returns null.
                    if (!string.IsNullOrWhiteSpace(partnr))
                    {
                        // A failure inside GetxDKILink yields "" rather than null, so callers can
                        // receive either value for "no link".
                        return LinkGenerator.GetxDKILink(linkType, Lang, partnr, IdentCode1, IdentCode2); ;
                    }

                }

            }
            catch (Exception e) { }
            return null;//if nothing
        }





        #region static linkgenerator stuff
        public static class LinkGenerator
        {
            /// <summary>
            /// Find LinkType based on string
            /// </summary>
            /// <param name="linkStr"></param>
            /// <returns></returns>
            public static LinkType GetLinkType(string linkStr)
            {
                try
                {
                    // The match is case-sensitive, unlike GetLink and HasLink. The method returns
                    // the first key, in the dictionary's enumeration order, whose name matches;
                    // unmatched input gives NA.
                    foreach (LinkType linkType in LinkStr.Keys)
                    {
                        if (LinkStr[linkType] == linkStr)
                        {
                            return linkType;
                        }
                    }
                }
                catch (Exception e) { }
                return LinkType.NA;
            }




            /// <summary>
            /// Get xDKI link to vendor webpage
            /// </summary>
            /// <param name="linkType"></param>
            /// <param name="dkiLanguage"></param>
            /// <param name="partNumber"></param>
            /// <param name="ident1"></param>
            /// <param name="ident2"></param>
            /// <returns></returns>
            public static string GetxDKILink(LinkType linkType, string dkiLanguage, string partNumber, string ident1, string ident2)
            {
                try
                {
                    // Maps an upper-case language key to a country/language path segment and to
                    // the language key used in the spare-parts URL. The table is rebuilt on every
                    // call.
                    Dictionary<string, string[]> langtrans = new Dictionary<string, string[]>()
                    {
                        {"BG", new string[]{"bg/bg", "en_gb"}},
                        {"IT", new string[]{"it/it", "it_it"}},
                        {"ES", new string[]{"es/es", "es_es"}},
                        {"HU", new string[]{"hu/hu", "en_gb"}},
                        {"LT", new string[]{"lt/lt", "en_gb"}},
                        {"FR", new string[]{"fr/fr", "fr_fr"}},
                        {"TR", new string[]{"tr/tr", "en_gb"}},
                        {"DE", new string[]{"de/de", "de_de"}},
                        {"RO", new string[]{"ro/ro", "en_gb"}},
                        {"SK", new string[]{"sk/sk", "en_gb"}},
                        {"LV", new string[]{"lv/lv", "en_gb"}},
                        {"PL", new string[]{"pl/pl", "en_gb"}},
                        {"JA", new string[]{"jp/ja", "en_gb"}},
                        {"KO", new string[]{"kr/ko", "en_gb"}},
                        {"SL", new string[]{"si/sl", "en_gb"}},
                        {"CS", new string[]{"cz/cs", "en_gb"}},
                        {"RU", new string[]{"ru/ru", "en_gb"}},
                        {"HR", new string[]{"hr/hr", "en_gb"}},
                        {"PTBR", new string[]{"br/pt", "en_gb"}},
                        {"NLBE", new string[]{"be/nl", "en_gb"}},
                        {"ENGB", new string[]{"gb/en", "en_gb"}},
                        {"ENUS", new string[]{"us/en", "en_us"}},
                        {"ZHTW", new string[]{"tw/zh", "en_gb"}},
                        {"ZHCN", new string[]{"cn/zh", "zh_cn"}},
                    };
                    // These defaults apply to any key not in the table; for example, "SV" yields
                    // gb/en and en_gb.
                    string countryLangStr = "gb/en";//default
                    string spcb = "en_gb";//for spareparts, for website internal language key
                    // ToUpperInvariant lets "enUS" match "ENUS". A null language throws here and
                    // ends in the catch below.
                    if (langtrans.ContainsKey(dkiLanguage.ToUpperInvariant()))
                    {
                        countryLangStr = langtrans[dkiLanguage.ToUpperInvariant()][0];
                        spcb = langtrans[dkiLanguage.ToUpperInvariant()][1];
                    }
                    // Values are encoded before they are formatted into the URLs, so spaces become
                    // + and characters such as / or | become percent escapes.
                    partNumber = HttpUtility.UrlEncode(partNumber);
                    ident1 = HttpUtility.UrlEncode(ident1);
                    ident2 = HttpUtility.UrlEncode(ident2);




                    string retstr = "";
                    // Types without a case here, such as NA, leave retstr empty, so the method
                    // returns "".
                    switch (linkType)
                    {
                        case LinkType.Documentation:
                            retstr = string.Format("https://www.parts-vendor.example/{0}/a/{1}/?autoShowCatPDF=true", countryLangStr, partNumber);
                            break;

                        case LinkType.SupportPortal:
                            retstr = string.Format("https://www.parts-vendor.example/{0}/a/{1}/?tab=SUPPORT_PORTAL&jumpToAnchor=true&supportPortalTab=technical_documentation", countryLangStr, partNumber);
                            break;
                        case LinkType.Datasheet:
                            retstr = string.Format("https://www.parts-vendor.example/{0}/a/download-document/datasheet/{1}", countryLangStr, partNumber);
                            break;
                        case LinkType.Accessories:
                            retstr = string.Format("https://www.parts-vendor.example/{0}/a/{1}/?tab=ACCESSORIES&jumpToAnchor=true", countryLangStr, partNumber);
                            break;
                        case LinkType.CAD:
                            retstr = string.Format("https://www.parts-vendor.example/{0}/a/{1}/?autoShowCad=true", countryLangStr, partNumber);
                            break;
                        case LinkType.Spareparts:
                            retstr = string.Format("https://www.parts-vendor.example/spc/{0}/SparePartsCatalogue/?search={1}", spcb, partNumber);
                            break;
                        case LinkType.AddToOnlineBasket:
                            // Only the encoded part number goes into this URL; ident codes are not
                            // appended.
                            retstr = string.Format("https://www.parts-vendor.example/ols/addtobasket/wrap?m_1={0}&q_1=1&ic1_1=&ic2_1=&xm_1=", partNumber);
                            break;
                    }

                    if (!string.IsNullOrEmpty(retstr))
                    {
                        //some links can be adopted to material and order
                        if (linkType == LinkType.Documentation || linkType == LinkType.SupportPortal || linkType == LinkType.Accessories || linkType == LinkType.CAD)
                        {
                            if (!string.IsNullOrWhiteSpace(ident1))
                            {
                                retstr = retstr + "&identCode1=" + ident1;
                            }
                            if (!string.IsNullOrWhiteSpace(ident2))
                            {
                                retstr = retstr + "&identCode2=" + ident2;
                            }
                        }
                    }

                    return retstr;
                }
                catch (Exception e)
                {
                    // The error goes only to trace listeners; the caller just receives "".
                    Trace.WriteLine("Exception in GetxDKILink: " + e.Message);
                }

                return "";
            }


            /// <summary>
            /// Maps link types to the names matched against WebLinks entries. SupportPortal,
            /// AddToOnlineBasket and NA have no entry here, so they can only come from the default
            /// URLs.
            /// </summary>
            public static Dictionary<LinkType, string> LinkStr = new Dictionary<LinkType, string>
            {
                {LinkType.Documentation ,FTConst.DKIWebDocuments},
                {LinkType.Datasheet,FTConst.DKIWebDataSheet},
                {LinkType.Accessories ,FTConst.DKIWebAccessories},
                {LinkType.CAD ,FTConst.DKIWebCAD},
                {LinkType.Spareparts ,FTConst.DKIWebSpareParts},
            };



            /// <summary>
            /// type for weblinks
            /// </summary>
            public enum LinkType
            {
                /// <summary>
                /// NA is what GetLinkType returns when no name matches.
                /// </summary>
                Documentation, SupportPortal, Datasheet, Accessories, CAD, Spareparts, AddToOnlineBasket,
                NA
            }
        }
        #endregion



    }

}
