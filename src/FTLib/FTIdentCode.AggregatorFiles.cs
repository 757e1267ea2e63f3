/*
 * Works out which library entries a part needs and loads the data that this lookup depends on.
 * SetAggregatorFiles_from_Stream fetches each named resource through GetFileStreamAsync and turns
 * it into a file path with _f3be6_. It parses that file, deletes it, and fills symbolTrees, dbList
 * and several SharedResources values. SetAggregatorFiles_from_LibraryAsync later copies dbList
 * into DbsCache when the cache is empty, then tests the given codes against that cache,
 * part-number remappings, ident-code assembly and picklist lookups. Failures in loading are
 * recorded in Success and ErrorMessage rather than thrown, while the lookup hides them and returns
 * an empty array.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;
using FTIdent;
using ValdeVan.FluidTools.Network;

namespace FTLib
{
    public partial class FTIdentCode
    {
        /// <summary>
        /// Collects entries in a HashSet so several checks that add the same entry give it only
        /// once. Any exception, or no match at all, makes the method return an empty array.
        /// </summary>
        public async Task<string[]> SetAggregatorFiles_from_LibraryAsync(string ident_code = null, string ident_code_alt = null, string part_number = null)
        {
            HashSet<string> libFiles = new HashSet<string>();
            string strERR = null;

            try
            {
                // Populate DbsCache from dbList if it is empty
                if (DbsCache == null || DbsCache.Count < 1)
                {
                    // Keys the cache by _f2831_, so an entry whose key repeats an earlier one
                    // replaces it.
                    foreach (var db in dbList)
                    {
                        DbsCache[db._f2831_] = db;
                    }
                }

                // Try to get a corresponding part-number if not provided
                if ((!String.IsNullOrEmpty(ident_code) || !String.IsNullOrEmpty(ident_code_alt)) && String.IsNullOrEmpty(part_number))
                {
                    // Runs only when at least one ident code is given and no part number; an empty
                    // result leaves part_number as it was.
                    var pn = await GetMISPartNumber(ident_code, ident_code_alt);
                    if (!String.IsNullOrEmpty(pn))
                    {
                        part_number = pn;
                    }
                }

                if (!String.IsNullOrEmpty(part_number) && DbsCache.ContainsKey(part_number))
                {
                    var d = DbsCache[part_number];

                    // _f3bdd_ is added from the cached entry's sym only when its _f489c_ flag is
                    // false or no ident code was passed in.
                    if (!d._f489c_ || String.IsNullOrEmpty(ident_code))
                    {
                        if (_f1359_(d.sym) != null)
                        {
                            libFiles.Add(_f3bdd_);
                        }
                    }

                    // Fills a missing ident code from the cached entry, preferring type over
                    // ident1. A call with only a part number can then still reach the ident-code
                    // checks below.
                    if (String.IsNullOrEmpty(ident_code))
                    {
                        if (!String.IsNullOrEmpty(d.type))
                        {
                            ident_code = d.type;
                        }
                        else if (!String.IsNullOrEmpty(d.ident1))
                        {
                            ident_code = d.ident1;
                        }
                    }
                }

                // part_number here may be the value found by GetMISPartNumber, not only the
                // argument.
                if (!String.IsNullOrEmpty(part_number) && SharedResources.PartNoRemapping.ContainsKey(part_number))
                {
                    var PartNoWorker = SharedResources.PartNoRemapping[part_number];
                    if (PartNoWorker.HasMappings)
                    { 
                        foreach (var ns in PartNoWorker.Mappings)
                        {
                            if (ns.SortOrder > 0 && !String.IsNullOrEmpty(ns.SymbolName))
                            {
                                // Mappings need SortOrder above zero and a symbol name. An
                                // X_VARIANTS mapping, compared case-insensitively through ToUpper,
                                // is added only when an ident code or alternative code is present.
                                if (ns.SymbolName.ToUpper() != "X_VARIANTS" || !String.IsNullOrEmpty(ident_code) || !String.IsNullOrEmpty(ident_code_alt))
                                {
                                    libFiles.Add(ns.Domain);
                                }
                            }
                        }
                    }
                }

                if (!libFiles.Contains(_f3bdb_))
                {
                    // Makes sure the code starts with "%": "ABC" becomes "%ABC" and "%ABC" stays
                    // as it is. The alternative code is tried only when the primary one is empty
                    // or fails to assemble.
                    if (!String.IsNullOrEmpty(ident_code) && AssembleIdentCode((ident_code.StartsWith("%") ? "" : "%") + ident_code, false, 1.0, "P", out strERR, false) != null)
                    {
                        libFiles.Add(_f3bdb_);
                    }
                    else if (!String.IsNullOrEmpty(ident_code_alt) && AssembleIdentCode((ident_code_alt.StartsWith("%") ? "" : "%") + ident_code_alt, false, 1.0, "P", out strERR, false) != null)
                    {
                        libFiles.Add(_f3bdb_);
                    }
                }

                if (!libFiles.Contains(_f3bdc_))
                {
                    // The same test without the prefix: TrimStart drops every leading '%', so
                    // "%%ABC" becomes "ABC".
                    if (!String.IsNullOrEmpty(ident_code) && AssembleIdentCode(ident_code.TrimStart('%'), false, 1.0, "P", out strERR, false) != null)
                    {
                        libFiles.Add(_f3bdc_);
                    }
                    else if (!String.IsNullOrEmpty(ident_code_alt) && AssembleIdentCode(ident_code_alt.TrimStart('%'), false, 1.0, "P", out strERR, false) != null)
                    {
                        libFiles.Add(_f3bdc_);
                    }
                }

                // Both lookups run without the flag here and add _f3bdd_; the calls below pass
                // true and add _f3bdc_ instead.
                if (_f3bf4_(part_number) != null || _f135a_(ident_code) != null)
                {
                    libFiles.Add(_f3bdd_);
                }

                if (_f3bf4_(part_number, true) != null || _f135a_(ident_code, true) != null)
                {
                    libFiles.Add(_f3bdc_);
                }

                // The picklist query runs only when _f3bdc_ or _f3bd9_ is still missing, an ident
                // code or alternative code exists and a part number is known. Every key it returns
                // is added.
                if (!libFiles.Contains(_f3bdc_) || !libFiles.Contains(_f3bd9_))
                {
                    if (!String.IsNullOrEmpty(ident_code) || !String.IsNullOrEmpty(ident_code_alt))
                    {
                        if (!String.IsNullOrEmpty(part_number))
                        {
                            Dictionary<string, FTCircuit.ComponentList<FTComponent>> itemsWithPicklistLibFiles = null;
                            (itemsWithPicklistLibFiles, strERR) = await _f13ae_(ident_code, ident_code_alt, part_number);
                            if (itemsWithPicklistLibFiles != null && itemsWithPicklistLibFiles.Count > 0)
                            {
                                foreach (var key in itemsWithPicklistLibFiles.Keys)
                                {
                                    libFiles.Add(key);
                                }
                            }
                        }
                    }
                }

                if (libFiles.Count > 0)
                {
                    string[] strLibaryFiles = new string[libFiles.Count];
                    libFiles.CopyTo(strLibaryFiles);
                    return strLibaryFiles;
                }
            }
            catch { }
            finally
            {
                strERR = null;
                libFiles = null;
            }
            // Reached when no entry was found or an exception was swallowed; entries gathered
            // before an exception are discarded.
            return new string[]{};
        }

        /// <summary>
        /// Loads everything in sequence; if GetFileStreamAsync is null, nothing is loaded and
        /// Success is left unchanged.
        /// </summary>
        public async Task SetAggregatorFiles_from_Stream()
        {
            try
            {
                if (GetFileStreamAsync != null)
                {
                    Stream libStream = await GetFileStreamAsync.Invoke("zallevia.lib");
                    // The second argument to _f3be6_ matches the resource kind, "lib" for the
                    // libraries and "db" for the databases below.
                    string libFile = _f3be6_(libStream, "lib");

                    Stream symStream = await GetFileStreamAsync.Invoke("sym.lib");
                    string symFile = _f3be6_(symStream, "lib");

                    Stream hydStream = await GetFileStreamAsync.Invoke("hyd.lib");
                    string hydFile = _f3be6_(hydStream, "lib");

                    XMLInOut xmlInOut = new XMLInOut(null);
                    // The three libraries go into symbolTrees in this order, and _f130c_ later uses
                    // the first two.
                    FTProject hydLib = xmlInOut.XMLReadProject(libFile);
                    FTProject hydSym = xmlInOut.XMLReadProject(symFile);
                    FTProject projHyd = xmlInOut.XMLReadProject(hydFile);
                    // The files are deleted only after all three projects have been read.
                    File.Delete(libFile);
                    File.Delete(symFile);
                    File.Delete(hydFile);
                    symbolTrees = new List<FTProject>() { hydLib, hydSym, projHyd };
                    
                    Stream langStream = await GetFileStreamAsync.Invoke("lang.db");
                    string strDB = _f3be6_(langStream, "db");

                    // Only the language list and tableRows are kept; the other out values of
                    // _f486d_ are discarded.
                    SharedResources.language_list = xmlInOut._f486d_(strDB, out List<string> arrayIdentCodeItems, out string[] identCodeItems, out List<string> arrayIdentCodeSimpleFong, out string[] identCodeSimpleFong, out List<string> arrayIdentCodeOther, out string[] identCodeOther, null, out tableRows);
                    File.Delete(strDB);

                    Stream form_variants_dbStream = await GetFileStreamAsync.Invoke("xdki_xx.db");
                    string form_variants_db = _f3be6_(form_variants_dbStream, "db");
                    // dbList is the source SetAggregatorFiles_from_LibraryAsync uses to fill
                    // DbsCache when the cache is empty.
                    dbList = xmlInOut.XMLReadDkiDb(form_variants_db, true, false);
                    File.Delete(form_variants_db);

                    Stream pno_replaceStream = await GetFileStreamAsync.Invoke("X_PART_NUMBER_MAPPING.db");
                    string pno_replace_db = _f3be6_(pno_replaceStream, "db");
                    xmlInOut._f48ae_(pno_replace_db, true);
                    File.Delete(pno_replace_db);

                    XMLInOut specReader = new XMLInOut(ftkb);
                    Dictionary<string, SymbolSpec> symbolSpecs = new Dictionary<string, SymbolSpec>();

                    // A failure while building symbol specifications is recorded and loading
                    // continues, so symbolSpecs is still assigned below, possibly empty.
                    try
                    {
                        Stream fdDataStream = await GetFileStreamAsync.Invoke("X_FDDATA.db");
                        string fdDataFile = _f3be6_(fdDataStream, "db");

                        Stream unplacedStream = await GetFileStreamAsync.Invoke("X_UNPLACED_SYMBOLS.db");
                        string unplacedFile = _f3be6_(unplacedStream, "db");

                        byte[] fdData = XMLInOut._f4779_(fdDataFile);
                        byte[] unplacedData = XMLInOut._f4779_(unplacedFile);

                        // Both byte arrays must be present; otherwise no specifications are built
                        // and the empty dictionary is published.
                        if (fdData != null && unplacedData != null)
                        {
                            using (MemoryStream fdDataMemory = new MemoryStream(fdData))
                            using (MemoryStream unplacedMemory = new MemoryStream(unplacedData))
                            {
                                SharedResources.BufferStream = FTDomainTools.SymbolDataConverter.BuildDomainXml(fdDataMemory, unplacedMemory, null, null);

                                Dictionary<string, SymbolSpec> readSpecs = specReader.XMLReadSymbolSpecs(SharedResources.BufferStream);
                                // Rewinds the shared buffer after XMLReadSymbolSpecs has read it,
                                // so later readers of BufferStream start at the beginning.
                                SharedResources.BufferStream.Position = 0;
                                if (readSpecs != null)
                                {
                                    foreach (SymbolSpec sym in readSpecs.Values)
                                    {
                                        // Keyed by name, so a later specification with the same
                                        // name replaces an earlier one.
                                        symbolSpecs[sym.name] = sym;
                                    }
                                }
                            }
                        }

                        File.Delete(fdDataFile);
                        File.Delete(unplacedFile);
                    }
                    catch (Exception ex)
                    {
                        Success = false;
                        ErrorMessage += ex.Message + " | ";
                    }

                    SharedResources.SymbolSpecification = symbolSpecs;

                    // Messages from both libraries are joined, and Success is cleared only when
                    // the combined text is non-empty.
                    string strErr = _f130c_(hydLib, SharedResources.SymbolSpecification, false);
                    strErr += _f130c_(hydSym, SharedResources.SymbolSpecification, false);
                    if (!String.IsNullOrEmpty(strErr))
                    {
                        Success = false;
                        ErrorMessage += strErr;
                    }
                }
            }
            catch (Exception ex)
            {
                Success = false;
                // Unlike the inner handler, this appends the message without a " | " separator.
                ErrorMessage += ex.Message;
            }
        }
    }
}
