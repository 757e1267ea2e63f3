/*
 * Provides a circuit's number parsing, file-name building, accessory lookups, filtered queries
 * over its Components list and the assignment of terminals to terminal-strip slots. Most methods
 * walk the circuit's Components collection, and SetTerminalReference and GetLinkedComponents fall
 * back to a search through the FTProject when the circuit itself has no hit. Most methods wrap
 * their work in a catch-all, so a failure shows up as null, false, a partial list or an unchanged
 * input rather than as an exception. SetTerminalReference frees the strip slot that holds the
 * terminal's ID, claims the slot named by the new reference, and then rebuilds up to three texts
 * shown beside the terminal. It hands a caller-owned list to SaveChangedAndUndo, so a circuit
 * whose slot it frees is backed up for undo at most once per list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Splits circuit_number into an optional text prefix, a number, an optional text postfix
        /// and a padding width. digits is the length of the digit run only when that run starts
        /// with a zero, otherwise 0. Returns false for empty text, for text the patterns cannot
        /// take apart, or when parsing throws.
        /// </summary>
        public bool TryGetCircuitNumber(FTProject prj, out int number, out string prefix, out string postfix, out int digits)
        {
            FTCircuit circuit = this;
            // These defaults are what the caller gets when circuit_number is empty: number 1, no
            // prefix or postfix, and digits 0, meaning no zero padding.
            number = 1;
            prefix = "";
            postfix = "";
            digits = 0;
            bool isEmpty = string.IsNullOrEmpty(circuit_number);
            bool result;
            if (isEmpty)
            {
                result = false;
            }
            else
            {
                try
                {
                    // A negative value such as "-5" is treated as not a number, so the patterns
                    // below parse it: the "-" becomes the prefix and 5 the number.
                    bool notANumber = !int.TryParse(circuit.circuit_number, out number) || number < 0;
                    if (notANumber)
                    {
                        // number first becomes one more than prj._f4294_() returns, and a
                        // successful pattern parse below overwrites it. A null prj throws here,
                        // and the catch reports false.
                        number = prj._f4294_() + 1;
                        // First pattern: non-digit prefix, one run of digits, non-digit postfix.
                        // Example: "A007b" gives prefix "A", number 7, postfix "b" and digits 3.
                        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(circuit.circuit_number, "^(?<pre>[^\\d]*)(?<d>\\d+)(?<post>[^\\d]*)$");
                        bool matched = match.Groups.Count == 4;
                        string digitText;
                        bool leadingZero;
                        if (matched)
                        {
                            digitText = match.Groups[2].ToString();
                            prefix = match.Groups[1].ToString();
                            // int.Parse throws on an empty digit text or on one too large for int,
                            // such as eleven digits. The catch then returns false.
                            number = int.Parse(digitText);
                            postfix = match.Groups[3].ToString();
                            // A lone "0" gets no width because more than one character is
                            // required. "05" gives digits 2, so the caller can pad back to two
                            // places.
                            leadingZero = digitText.Length > 1 && digitText.StartsWith("0");
                            if (leadingZero)
                            {
                                digits = digitText.Length;
                            }
                            result = true;
                        }
                        else
                        {
                            // Second pattern allows a leading digit run before a non-digit
                            // separator. Example: "12-A3" gives prefix "12-A", number 3, empty
                            // postfix.
                            match = System.Text.RegularExpressions.Regex.Match(circuit.circuit_number, "^(?<pre>\\d+[^\\d]+)(?<d>\\d+)(?<post>[^\\d]*)$");
                            bool matched2 = match.Groups.Count == 4;
                            string digitText2;
                            bool leadingZero2;
                            if (matched2)
                            {
                                digitText2 = match.Groups[2].ToString();
                                prefix = match.Groups[1].ToString();
                                number = int.Parse(digitText2);
                                postfix = match.Groups[3].ToString();
                                leadingZero2 = digitText2.Length > 1 && digitText2.StartsWith("0");
                                if (leadingZero2)
                                {
                                    digits = digitText2.Length;
                                }
                                result = true;
                            }
                            else
                            {
                                // Third pattern allows one inner digit run inside the prefix.
                                // Example: "K1.2" gives prefix "K1.", number 2, empty postfix.
                                match = System.Text.RegularExpressions.Regex.Match(circuit.circuit_number, "^(?<pre>[^\\d]+\\d+[^\\d]+)(?<d>\\d+)(?<post>[^\\d]*)$");
                                bool matched3 = match.Groups.Count == 4;
                                if (matched3)
                                {
                                    string digitText3 = match.Groups[2].ToString();
                                    prefix = match.Groups[1].ToString();
                                    number = int.Parse(digitText3);
                                    postfix = match.Groups[3].ToString();
                                    bool leadingZero3 = digitText3.Length > 1 && digitText3.StartsWith("0");
                                    if (leadingZero3)
                                    {
                                        digits = digitText3.Length;
                                    }
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A plain non-negative number keeps an empty prefix and postfix. "012"
                        // parses to 12 with digits 3, while "12" leaves digits at 0.
                        bool leadingZero0 = circuit.circuit_number.Length > 1 && circuit.circuit_number.StartsWith("0");
                        if (leadingZero0)
                        {
                            digits = circuit.circuit_number.Length;
                        }
                        result = true;
                    }
                }
                catch
                {
                    // Outputs assigned before the throw keep their values; prefix, for example, is
                    // set before int.Parse runs. Only the false result marks them as unusable.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces every character the OS rejects in file names with '_', optionally replaces
        /// blanks as well, and then sets the extension. Example: "Pump A/B" with accept_blanks
        /// false becomes "Pump_A_B" plus ext.
        /// </summary>
        public static string MakeValidFileName(string descr, string ext, bool accept_blanks)
        {
            try
            {
                // Path.GetInvalidFileNameChars depends on the platform, so the same description
                // can give different names on different systems.
                char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
                for (int i = 0; i < invalidChars.Length; i++)
                {
                    char c = invalidChars[i];
                    descr = descr.Replace(c, '_');
                }
                bool replaceBlanks = !accept_blanks;
                if (replaceBlanks)
                {
                    descr = descr.Replace(' ', '_');
                }
                // ChangeExtension replaces everything after the last dot. A description like
                // "Valve 1.2" therefore loses ".2" instead of keeping it as part of the name.
                descr = System.IO.Path.ChangeExtension(descr, ext);
            }
            catch
            {
            }
            // On an exception, such as a null descr, the text is returned as far as it had been
            // processed, and null stays null.
            return descr;
        }

        /// <summary>
        /// Builds a circuit file name: blanks become underscores and the extension is
        /// FileExtensions.circ.
        /// </summary>
        public static string MakeFileName(string descr)
        {
            try
            {
                descr = MakeValidFileName(descr, FileExtensions.circ, false);
            }
            catch
            {
            }
            return descr;
        }

        /// <summary>
        /// Keeps blanks and uses FileExtensions.fdprj as the extension; otherwise the same as
        /// MakeFileName.
        /// </summary>
        public static string MakeFileNameWithBlanks(string descr)
        {
            try
            {
                descr = MakeValidFileName(descr, FileExtensions.fdprj, true);
            }
            catch
            {
            }
            return descr;
        }

        /// <summary>
        /// Looks up the semicolon-separated accessory list of one part number in
        /// SharedResources.DKIAccessoryDB. Returns null when the part is empty, the database is
        /// missing, no entry matches, or an exception occurs.
        /// </summary>
        public static string[] GetAccessoryNumbers(string part_nr)
        {
            string[] result = null;
            try
            {
                // Both conditions are checked before any database access, so an empty part number
                // never scans the list.
                bool canSearch = !string.IsNullOrEmpty(part_nr) && SharedResources.DKIAccessoryDB != null;
                if (canSearch)
                {
                    XMLInOut.DkiDbStruct[] DKIAccessoryDB = SharedResources.DKIAccessoryDB.ToArray();
                    for (int i = 0; i < DKIAccessoryDB.Length; i++)
                    {
                        XMLInOut.DkiDbStruct dkiDbStruct = DKIAccessoryDB[i];
                        bool hasAccessories = !string.IsNullOrEmpty(dkiDbStruct.accessory_part_nos);
                        if (hasAccessories)
                        {
                            // Only the first entry with this part number and a non-empty list is
                            // used, because the break after this branch ends the scan.
                            bool isPart = dkiDbStruct.partno == part_nr;
                            if (isPart)
                            {
                                // A list starting with "*" redirects to another part's list. For
                                // example, "*P2" makes the result the list of part "P2". Only one
                                // redirect is followed: if "P2" has no entry or an empty list, the
                                // result stays null.
                                bool isReference = dkiDbStruct.accessory_part_nos.StartsWith("*");
                                if (isReference)
                                {
                                    string refPartNo = dkiDbStruct.accessory_part_nos.Substring(1);
                                    XMLInOut.DkiDbStruct[] DKIAccessoryDB2 = SharedResources.DKIAccessoryDB.ToArray();
                                    for (int j = 0; j < DKIAccessoryDB2.Length; j++)
                                    {
                                        XMLInOut.DkiDbStruct dkiDbStruct2 = DKIAccessoryDB2[j];
                                        bool hasAccessories2 = !string.IsNullOrEmpty(dkiDbStruct2.accessory_part_nos);
                                        if (hasAccessories2)
                                        {
                                            bool isRefPart = dkiDbStruct2.partno == refPartNo;
                                            if (isRefPart)
                                            {
                                                // Split keeps empty pieces, so "A;;B" yields three
                                                // entries including an empty string, and a trailing
                                                // ";" adds an empty last entry.
                                                result = dkiDbStruct2.accessory_part_nos.Split(new char[]
                                                {
                                                ';'
                                                });
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                    result = dkiDbStruct.accessory_part_nos.Split(new char[]
                                    {
                                        ';'
                                    });
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns the accessory numbers common to all the given parts, found by intersecting each
        /// part's list. A null or empty input, or any exception, gives null.
        /// </summary>
        public static string[] GetAccessoryNumbers(string[] part_nrs)
        {
            bool hasItems;
            System.Collections.Generic.HashSet<string> hashSet;
            try
            {
                hasItems = part_nrs.Length != 0;
                if (hasItems)
                {
                    hashSet = null;
                    string[] items = part_nrs;
                    for (int i = 0; i < items.Length; i++)
                    {
                        string text = items[i];
                        string[] accessories = GetAccessoryNumbers(text);
                        bool missing = accessories == null;
                        if (missing)
                        {
                           // One part without accessories makes the whole result null rather than
                           // an empty intersection.
                           return null;
                        }
                        bool first = hashSet == null;
                        if (first)
                        {
                            hashSet = new System.Collections.Generic.HashSet<string>(accessories);
                        }
                        else
                        {
                            // Example: part 1 gives {x, y, z} and part 2 gives {y, z, w}, so the
                            // set becomes {y, z}. Duplicates inside one part's list collapse.
                            hashSet = new System.Collections.Generic.HashSet<string>(hashSet.Intersect(accessories));
                        }
                    }
                    // Order in the returned array follows the HashSet and is not tied to the order
                    // of the input lists.
                    return hashSet.ToArray<string>();
                }
            }
            catch
            {
           
            }
            return null;
        }

	    /// <summary>
	    /// Returns the components matching any of the requested kinds. Each kind is tested by
	    /// requiring all bits of its flag to be set in types.
	    /// </summary>
	    public List<FTComponent> GetComponents(ComponentKinds types)
        {

		    // The capacity is sized for the worst case, in which every component matches.
		    List<FTComponent> l=new List<FTComponent>(Components.Count);
		
		    try
		    {
                foreach (FTComponent comp in Components)
                {
				    // The else-if chain means a component that fits several requested kinds is
				    // added only once. The list keeps the order of Components.
				    if ((types & ComponentKinds.MainComponents)==ComponentKinds.MainComponents
					    && comp._f34d8_)
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.SecondarySymbols)==ComponentKinds.SecondarySymbols 
						    && comp._f34d9_)
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.SubComponents)==ComponentKinds.SubComponents 
						    && comp._f34da_)
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.TerminalStrips)==ComponentKinds.TerminalStrips 
						    && (comp.ObjType==FTObject.ObjectType.TerminalStrip))
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.Terminals)==ComponentKinds.Terminals 
						    && (comp.ObjType == FTObject.ObjectType._e15a_))
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.CableBundles)==ComponentKinds.CableBundles 
						    && (comp.ObjType==FTObject.ObjectType._e160_))
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.CableSymbols)==ComponentKinds.CableSymbols 
						    && (comp.ObjType==FTObject.ObjectType.Cable))
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.CrossReferences)==ComponentKinds.CrossReferences 
						    && (comp.is_cross_reference_object
						    || comp.external_reference?.Any() == true)) // cross-ref. connection data
					    l.Add(comp);
				    else
					    if ((types & ComponentKinds.Interruptions)==ComponentKinds.Interruptions 
						    && comp.is_circuit_terminal)
					    l.Add(comp);
				    else
					    // component attribute link
					    if ((types & ComponentKinds.AttributeLinks)==ComponentKinds.AttributeLinks 
						    && comp._f35b6_ && !comp._f34d8_) // we dont need to jump into symbols placed on sheets
					    l.Add(comp);
                }
		    }
		    catch
		    {
		    }
		
		    // If an exception stops the loop, the components collected so far are still returned.
		    return l;
	    }

        //--------------------------------------------------
        // Partslist explicit
        //--------------------------------------------------
        public int GetMaxPartsListPageNumber()
        {
			// Returns the largest zero-based index of a last page over all list-like components,
			// or 0 when none qualifies.
			int ret=0;
			
			foreach (FTComponent comp in Components)
			{
				try
				{
					// For each component, only the first branch whose settings object is non-null
					// is evaluated. A Table with a ConnectionList is never checked for a
					// CableList.
					if (comp.ObjType==FTObject.ObjectType._ec8_
						&& comp.GraphProps.text_box!=null
						&& comp.GraphProps.text_box.PartsListSettings!=null)
					{
						if (comp.GraphProps.text_box.PartsListSettings.rows_per_page > 0 
							&& comp.GraphProps.text_box.PartsListSettings.row_count > 0)
						{
							// Example: 25 rows at 10 per page gives 2 (pages 0 to 2). Exactly 20
							// rows gives 2 before the decrement and 1 after it, since no partial
							// third page exists.
							int n = comp.GraphProps.text_box.PartsListSettings.row_count / comp.GraphProps.text_box.PartsListSettings.rows_per_page;
							if (comp.GraphProps.text_box.PartsListSettings.row_count % comp.GraphProps.text_box.PartsListSettings.rows_per_page == 0)
								n --;

							if (n > ret)
								ret = n;
						}
					}
					else
						if (comp.ObjType == FTObject.ObjectType.Table
							&& comp.GraphProps.text_box != null
							&& comp.GraphProps.text_box.ConnectionList != null)
					{
						 if (comp.GraphProps.text_box.ConnectionList.rows_per_page > 0 
							&& comp.GraphProps.text_box.ConnectionList.row_count > 0)
						{
							int n = comp.GraphProps.text_box.ConnectionList.row_count / comp.GraphProps.text_box.ConnectionList.rows_per_page;
							if (comp.GraphProps.text_box.ConnectionList.row_count % comp.GraphProps.text_box.ConnectionList.rows_per_page == 0)
								n --;

							if (n > ret)
								ret = n;
						}
					}
					else
						if (comp.ObjType == FTObject.ObjectType.Table
							&& comp.GraphProps.text_box != null
							&& comp.GraphProps.text_box.CableList != null)
					{
						 if (comp.GraphProps.text_box.CableList.rows_per_page > 0 
							&& comp.GraphProps.text_box.CableList.row_count > 0)
						{
							int n = comp.GraphProps.text_box.CableList.row_count / comp.GraphProps.text_box.CableList.rows_per_page;
							if (comp.GraphProps.text_box.CableList.row_count % comp.GraphProps.text_box.CableList.rows_per_page == 0)
								n --;

							if (n > ret)
								ret = n;
						}
					}
					else
						if (comp.ObjType == FTObject.ObjectType.Table
							&& comp.GraphProps.text_box != null
							&& comp.GraphProps.text_box.CableMap != null)
					{
						 if (comp.GraphProps.text_box.CableMap.rows_per_page > 0 
							&& comp.GraphProps.text_box.CableMap.row_count > 0)
						{
							int n = comp.GraphProps.text_box.CableMap.row_count / comp.GraphProps.text_box.CableMap.rows_per_page;
							if (comp.GraphProps.text_box.CableMap.row_count % comp.GraphProps.text_box.CableMap.rows_per_page == 0)
								n --;

							if (n > ret)
								ret = n;
						}
					}
					else
						if (comp.ObjType == FTObject.ObjectType.Table
							&& comp.GraphProps.text_box != null
							&& comp.GraphProps.text_box.TerminalAssignmentDiagram != null)
					{
						 if (comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page > 0 
							&& comp.GraphProps.text_box.TerminalAssignmentDiagram.row_count > 0)
					    {
							int n = comp.GraphProps.text_box.TerminalAssignmentDiagram.row_count / comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page;
							if (comp.GraphProps.text_box.TerminalAssignmentDiagram.row_count % comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page == 0)
								n --;

							if (n > ret)
								ret = n;
						}
					}
					else
						if (comp.ObjType == FTObject.ObjectType.Table
							&& comp.GraphProps.text_box != null
							&& comp.GraphProps.text_box._f35ae_ != null)
					{
						// This branch takes list_index itself as the page value, and values of
						// zero or less leave it at 0.
						int stamp_pages = 0;
						try
						{
                            FlexList s = comp.GraphProps.text_box._f35ae_;
							
							if (s.list_index > 0)
							{
								stamp_pages = s.list_index;
							}
						}
						catch
						{
						}
														
						if (stamp_pages > ret)
							ret = stamp_pages;
					}
				
					else
						if (comp.ObjType == FTObject.ObjectType.Table
							&& comp.GraphProps.text_box != null
							&& comp.GraphProps.text_box._f35ad_ != null)
			        {
				        if (comp.GraphProps.text_box._f35ad_.rows_per_page > 0
							&& comp.GraphProps.text_box._f35ad_.row_count > 0)
				        {
							int n = comp.GraphProps.text_box._f35ad_.row_count / comp.GraphProps.text_box._f35ad_.rows_per_page;
							if (comp.GraphProps.text_box._f35ad_.row_count % comp.GraphProps.text_box._f35ad_.rows_per_page == 0)
								n --;

							// When the table can compute its export start rows, their count
							// replaces the division. Example: start rows {0, 10, 18} give n = 2,
							// even if row_count alone would suggest otherwise.
							try
							{
								ValdeVan.FluidTools.Table.Base.Table2D table2d = comp.GraphProps.text_box._f35ad_.table;
					
								int[] rows = table2d.CalculateStartRowsForExportOf(comp.GraphProps.text_box._f35ad_.rows_per_page);
								if (rows != null && rows.Length > 0)
									n = rows.Length - 1;
							}
							catch 
							{
							}

							if (n > ret)
								ret = n;
				        }
					}
				}
				catch
				{
				}
			}

			return ret;
	    }

        /// <summary>
        /// Adds the ID of every component whose _f3878_ is false to the caller's set; the set drops
        /// duplicate IDs. A null set throws inside the loop, and nothing is added.
        /// </summary>
        public void GetMainComponentIDs(HashSet<long> MainIDs)
        {
            try
            {
                foreach (FTComponent comp in Components)
                {
                    if (!comp._f3878_)
                        MainIDs.Add(comp.ID);
                }
            }
            catch
            {
            }
        }

        public FTComponent[] GetCrossReferenceObjects()
        {
            try
            {
                // The list is created only when the first cross-reference object appears, so a
                // circuit without any returns null rather than an empty array.
                var list = default(List<FTComponent>);
                foreach (FTComponent comp in Components)
                {
                    if (comp.is_cross_reference_object)
                    {
                        if (list == null) list = new List<FTComponent>();

                        // A cross-reference object qualifies if _f388a_ has at least two entries
                        // or if it has a text box. The continue keeps it from being added a second
                        // time when both hold.
                        if (comp._f388a_ != null && comp._f388a_.Count >= 2)
                        {
                            list.Add(comp);
                            continue;
                        }

                        if (comp.GraphProps.text_box != null)
                        {
                            list.Add(comp);
                        }
                    }
                }

                if (list?.Count > 0)
                {
                    return list.ToArray();
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Same selection as the overload without parameters, limited to cross-reference objects
        /// whose external_reference equals label. Returns null when none qualifies.
        /// </summary>
        public FTComponent[] GetCrossReferenceObjects(string label)
        {
            try
            {
                var list = new List<FTComponent>();
                foreach (FTComponent comp in Components)
                {
                    if (comp.is_cross_reference_object && comp.external_reference == label)
                    {
                        if ( list == null ) list = new List<FTComponent>();
                        
                        if (comp._f388a_ != null && comp._f388a_.Count >= 2)
                        {
                            list.Add(comp);
                            continue;
                        }
                        
                        if ( comp.GraphProps.text_box != null )
                        {
                            list.Add(comp);
                        }
                    }
                }

                if (list?.Count > 0)
                {
                    return list.ToArray();
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Groups circuit-terminal components of object type _e159_ by the comment of their
        /// PotentialTarget attribute, one list per distinct text.
        /// </summary>
        public Dictionary<string, List<FTComponent>> GetPotentialComps()
        {
            // Locking the circuit object serialises this scan with other code that locks the same
            // instance, such as the lock on ref_circ in SetTerminalReference.
            lock (this)
            {
                try
                {
                    var dict = default(Dictionary<string, List<FTComponent>>);
                    foreach (FTComponent comp in this.Components)
                    {
                        if (comp.ObjType == FTObject.ObjectType._e159_ && comp.is_circuit_terminal)
                        {
                            // Components with an empty or missing target text are left out of
                            // every group.
                            string text = comp.GetAttributeComment(FTConst.PotentialTarget);
                            if ( !string.IsNullOrEmpty(text) )
                            {
                                if ( dict == null )
                                    dict = new Dictionary<string, List<FTComponent>>();
                                
                                List<FTComponent> l = null;
                                if (dict.ContainsKey(text))
                                {
									l = dict[text];
                                }
                                else
                                {
									dict.Add(text, l = new List<FTComponent>(1));
								}
			
                                // The Contains check keeps a component from appearing twice in one
                                // group if Components lists it twice.
                                if (!l.Contains(comp))
				                    l.Add(comp);
							}
                        }
                    }
                    if (dict != null && dict.Count > 0)
                    {
                        return dict;
                    }
                }
                catch 
                {
                }
	            // null is returned both when no group was built and when an exception interrupted
	            // the scan.
	            return null;
            }
        }

        // internal, so the wrapper ALWAYS saves undo information in the same order
        private void SaveChangedAndUndo( List<FTCircuit> savedCircuits, FTCircuit term_circ)
        {
            // Only circuits other than this one and not already in savedCircuits are backed up. A
            // null term_circ throws inside and is caught, so nothing is recorded. That is the case
            // when SetTerminalReference frees a slot in this circuit.
            try
            {
                if ( !ReferenceEquals(term_circ, this) && !savedCircuits.Contains(term_circ) )
                {
                    // we save the REAL state
                    term_circ.SetHighlighted( false );
                    term_circ.SetChangedFlag();
                    savedCircuits.Add(term_circ);

                    term_circ.BackupForUndo( false ); // undo & save
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Points term at the strip slot identified by refTermId. It first releases the slot that
        /// still holds term.ID, then claims the new one, and then writes and shows the designation,
        /// strip and level texts. Returns the other circuit whose slot was released, or null.
        /// </summary>
        public FTCircuit SetTerminalReference(
        string refTermId,
        FTComponent term,
        FTProject prj,
        bool autoNumber,
        ref string nextName,
        int showNumber,
        int showInfo,
        int showLevel,
        List<FTCircuit> savedCircuits)
        {
            FTCircuit result = null;

            try
            {
                // When the label already equals refTermId, slot handling is skipped and only the
                // attributes and display texts below are refreshed.
                if (term.connlink.label != refTermId)
                {
                    term.connlink.label = refTermId;

                    FTCircuit ref_circ = this;
                    // The holder of term.ID is searched first in this circuit and then, under the
                    // given conditions, through the project, which also reports the owning circuit
                    // in ref_circ.
                    FTComponent ref_comp = this._f2f2d_(term.ID);

                    if (ref_comp == null && prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                        ref_comp = prj._f2f2d_(term.ID, out ref_circ);

                    string resetID = null;
                    
                    if (ref_comp != null && ref_circ != null)
                    {
                        lock (ref_circ)
                        {
                            // result is set only when the released slot lies in another circuit.
                            // It therefore stays null when the old slot belongs to this circuit.
                            if (!ReferenceEquals(ref_circ, this))
                                result = ref_circ;

                            // index is incremented before the comparison, so it is the 1-based
                            // position of the slot being inspected.
                            int index = 0;
                            foreach (var tl in ref_comp.TerminalStrip.terminals)
                            {
                                index++;
                                if (tl.terminal_id == term.ID)
                                {
                                    resetID = tl.name; // param, has generated contct nr

                                    if (savedCircuits != null)
                                        SaveChangedAndUndo(savedCircuits, result);

                                    tl.terminal_id = 0;
                                    tl.enabled = true;
                                    tl.name = null;
                                    // Freeing resets the slot to a default state: for example, the
                                    // third slot gets label "3", is enabled again and loses its
                                    // name and terminal ID.
                                    tl.label = index.ToString();
                                    break;
                                }
                            }
                        }
                    }

                    FTCircuit link_circ = this;
                    FTComponent link_comp = link_circ._f1f89_(refTermId, prj);

			        if (link_comp == null && prj != null && prj._f4252_ != null && prj._f2dc7_(link_circ))
                    {
                        link_comp = prj._f1f89_(refTermId, out link_circ);
                    }

                    if (link_comp != null && link_circ != null)
                    {
                        // FindTerminal returns a negative value when no slot matches. In that case
                        // no slot is claimed, although nextName is still advanced below.
                        int pos = link_comp.TerminalStrip.FindTerminal(term.connlink);

                        if (pos >= 0)
                        {
                            // connlink.position is 1-based, so slot index 4 is stored as 5.
                            term.connlink.position = (pos + 1);

                            if (!autoNumber)
                            {
                                // An empty slot label defaults to the 1-based position, e.g. "5".
                                // The terminal's designation then copies the slot label.
                                if ( string.IsNullOrEmpty(link_comp.TerminalStrip.terminals[pos].label) )
                                    link_comp.TerminalStrip.terminals[pos].label = term.connlink.position.ToString();

                                term.connlink.designation = link_comp.TerminalStrip.terminals[pos].label;
                            }
                            else
                                term.connlink.designation = nextName;

                            // Disabling the slot and stamping it with term.ID lets the release
                            // step above find and free it on the next reassignment.
                            link_comp.TerminalStrip.terminals[pos].enabled = false;
                            
                            link_comp.TerminalStrip.terminals[pos].terminal_id = term.ID;
                        }
                        if (autoNumber)
                        {
                            // The last number in nextName is incremented for the caller's next
                            // terminal, e.g. "X12" becomes "X13".
                            var reg = System.Text.RegularExpressions.Regex.Match(nextName, @"(.*\D*)(\d+)(\D*.*)");

                            if (reg.Success && reg.Groups.Count > 2)
                            {
                                if (int.TryParse(reg.Groups[2].ToString(), out var num))
                                {
                                    nextName = reg.Groups[1].ToString() + (num + 1).ToString() + reg.Groups[3].ToString();
                                }
                            }
                        }
                        // The linked circuit is flagged as changed even when no matching slot was
                        // found.
                        link_circ.SetChangedFlag();
                    }
                }

                // Treats the terminal as vertical for rotations up to 45, from 270 upward, and
                // from 135 to 225. For example, 180 counts as vertical, while 90 and 250 do not.
                bool blnPositionUpDown = term.GraphProps.rotation <= 45
                        || term.GraphProps.rotation >= 270
                        || (term.GraphProps.rotation >= 135
                        && term.GraphProps.rotation <= 225);

                try
                {
                    // The designation attribute is always written, even when showNumber is
                    // negative and the display text is left alone.
                    FTComponent.ComponentAttribute at_num = term.SetAttribute(FTConst.TerminalDesignation, term.connlink.full_designation, "");

			        // showNumber below 0 leaves any existing text as it is, 1 creates or shows the
			        // text, and any other value hides an existing text.
			        if (showNumber >= 0)
				        if (showNumber == 1)
				        {
					        FTComponent symKlemmenText = term._f344d_(FTConst.TerminalDesignation); // Text hinter Klemmensymbol 
					        if (symKlemmenText == null)
					        {
						        symKlemmenText = new FTComponent(FTObject.ObjectType.Text, term._f3891_, false);

						        FTComponent.ComponentGraphics._f354f_ hAlignment = FTComponent.ComponentGraphics._f354f_.Left;
						        FTComponent.ComponentGraphics._f3550_ vAlignment = FTComponent.ComponentGraphics._f3550_.Bottom;

						        if( blnPositionUpDown )
						        {
							        // Vertical terminals get the text beside the symbol, left
							        // aligned; other orientations get it centred, with a larger
							        // offset.
							        symKlemmenText.GraphProps.origin = term._f346f_(1.0, 0.0, 0.0, 0.0, 0, 1);
							        symKlemmenText.GraphProps.origin.Offset(-2, -6);
						        }
						        else
						        {
							        symKlemmenText.GraphProps.origin = term._f346f_(0.5, 0.0, 0.0, 0.0, 0, -1); 
							        hAlignment = FTComponent.ComponentGraphics._f354f_.Center;
							        vAlignment = FTComponent.ComponentGraphics._f3550_.Bottom;	
							        symKlemmenText.GraphProps.origin.Offset(-15, -10);
						        }

						        symKlemmenText.GraphProps.extent.Width = 10;
						        symKlemmenText.GraphProps.extent.Height = 10;

						        symKlemmenText.GraphProps.layer = term.GraphProps.layer;

						        // The initial line is only a placeholder built from the terminal
						        // designation and a suffix; it is replaced by connlink.designation
						        // a few lines below.
						        symKlemmenText.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox
                                    (
							                    new string[] { term.designation + FTConst.DotTerminalDesignation },
							                    FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18c_,
							                    0,
							                    System.Drawing.Color.Black,
							                    hAlignment,
							                    vAlignment,
							                    FTComponent.ComponentGraphics.FTTextBox.TextType._e186_
                                    );
					        }
                            else
						        symKlemmenText.GraphProps.visible = true;
					        // Linking the text to the attribute ID ties the visible text to the
					        // TerminalDesignation attribute.
					        symKlemmenText.GraphProps.text_box.attributeIds = new long[] { at_num.ID };
					        symKlemmenText.GraphProps.text_box.lines = new string[] { term.connlink.designation };

					        // An existing text is already in Components, and the Contains check
					        // keeps it from being added twice.
					        if (!Components.Contains(symKlemmenText))
						        Components.Add(symKlemmenText);

				        // The text is passed to term._f3421_ under the same attribute name, so the
				        // _f344d_ lookup above finds it on the next call.
				        term._f3421_(FTConst.TerminalDesignation, symKlemmenText);
				        symKlemmenText.GraphProps.GetTextBounds();


				        }
				        else
				        {
					        FTComponent symKlemmenText = term._f344d_(FTConst.TerminalDesignation); // Text hinter Klemmensymbol 
					        if (symKlemmenText != null)
						        symKlemmenText.GraphProps.visible = false;
				        }
                }
                catch
                {
                }

                try
                {
			        // Same pattern for the strip designation, driven by showInfo, with
			        // connlink.display_label as the shown value.
			        FTComponent.ComponentAttribute at_sec = term.SetAttribute(FTConst.TerminalStripDesignation, term.connlink.display_label, "");

			        if (showInfo >= 0)
				        if (showInfo == 1)
				        {
					        FTComponent symInfoText = term._f344d_(FTConst.TerminalStripDesignation);
					        if (symInfoText == null)
					        {
						        bool show_contact_name = true;
						        // No new info text is created when a non-user ObjectID display is
						        // shown at a non-zero position. An existing info text is still
						        // shown and updated.
						        foreach (AttributeDisplay pre in FindCircuitAutoAttributeDisplay(prj))
						        {
							        if (pre.attrib_name == FTConst.ObjectID && !pre.is_user_attrib) //contact name (and NOT calculated)
							        {
								        if (pre.show && pre.pos != 0)
									        show_contact_name = false;
							        }
						        }

						        if (show_contact_name)
						        {
							        symInfoText = new FTComponent(FTObject.ObjectType.Text, term._f3891_, false);

							        FTComponent.ComponentGraphics._f354f_ hAlignment = FTComponent.ComponentGraphics._f354f_.Right;
							        FTComponent.ComponentGraphics._f3550_ vAlignment = FTComponent.ComponentGraphics._f3550_.Top;

							        if( blnPositionUpDown )
							        {
								        symInfoText.GraphProps.origin = term._f346f_(0, 0.0, -10, 0.0, 0, 1);
								        symInfoText.GraphProps.origin.Offset(-5, 0.0); 
							        }
							        else
							        {
								        symInfoText.GraphProps.origin = term._f346f_(0.5, 1.0, 0.0, 10, 0, 1);
								        hAlignment = FTComponent.ComponentGraphics._f354f_.Center;
								        vAlignment = FTComponent.ComponentGraphics._f3550_.Top;	
								        symInfoText.GraphProps.origin.Offset(-5, -5); 
							        }

							        symInfoText.GraphProps.extent.Width = 10;
							        symInfoText.GraphProps.extent.Height = 10;

							        symInfoText.GraphProps.layer = term.GraphProps.layer;

							        symInfoText.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox
                                        (
								                        new string[] { term.designation + FTConst.DotTerminalStripDesignation },
								                        FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18d_, 
								                        0,
								                        System.Drawing.Color.Black,
								                        hAlignment,
								                        vAlignment,
								                        FTComponent.ComponentGraphics.FTTextBox.TextType._e186_
                                        );
						        }
                            }
                            else
						        symInfoText.GraphProps.visible = true;

					        // symInfoText is still null when creation was suppressed above, so
					        // nothing is added or registered.
					        if (symInfoText != null)
					        {
						        symInfoText.GraphProps.text_box.attributeIds = new long[] { at_sec.ID };
						        symInfoText.GraphProps.text_box.lines = new string[] { term.connlink.display_label };

						        if (!Components.Contains(symInfoText))
							        Components.Add(symInfoText);

						        term._f3421_(FTConst.TerminalStripDesignation, symInfoText);
						        symInfoText.GraphProps.GetTextBounds();
					        }

                        }
				        else
				        {
					        FTComponent symInfoText = term._f344d_(FTConst.TerminalStripDesignation);
					        if (symInfoText != null)
						        symInfoText.GraphProps.visible = false;
				        }
                }
                catch
                {
                }

                try
                {
			         // Same pattern for the level, driven by showLevel, with connlink.level shown
			         // as text.
			         FTComponent.ComponentAttribute at_lev = term.SetAttribute(FTConst.TerminalLevel, term.connlink.level.ToString(), "");

			        if (showLevel >= 0)
				        if (showLevel == 1)
				        {
					        FTComponent symKlemmenPotentialText = term._f344d_(FTConst.TerminalLevel);
					        if (symKlemmenPotentialText == null)
					        {
						        symKlemmenPotentialText = new FTComponent(FTObject.ObjectType.Text, term._f3891_, false);

						        FTComponent.ComponentGraphics._f354f_ hAlignment = FTComponent.ComponentGraphics._f354f_.Right;
						        FTComponent.ComponentGraphics._f3550_ vAlignment = FTComponent.ComponentGraphics._f3550_.Top;

						        if( blnPositionUpDown )
						        {
							        symKlemmenPotentialText.GraphProps.origin = term._f346f_(0, 0.0, -10, 0.0, 0, 1);
							        symKlemmenPotentialText.GraphProps.origin.Offset(-5, 0.0); 
						        }
						        else
						        {
							        // Non-vertical terminals centre the level text below the
							        // symbol, with the same offsets as the strip text.
							        symKlemmenPotentialText.GraphProps.origin = term._f346f_(0.5, 1.0, 0.0, 10, 0, 1);
							        hAlignment = FTComponent.ComponentGraphics._f354f_.Center;
							        vAlignment = FTComponent.ComponentGraphics._f3550_.Top;	
							        symKlemmenPotentialText.GraphProps.origin.Offset(-5, -5);	
						        }

						        symKlemmenPotentialText.GraphProps.extent.Width = 10;
						        symKlemmenPotentialText.GraphProps.extent.Height = 10;

						        symKlemmenPotentialText.GraphProps.layer = term.GraphProps.layer;

						        symKlemmenPotentialText.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox
                                    (
							                    new string[] { term.designation + FTConst.DotTerminalLevel },
							                    FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18d_, 
							                    0,
							                    System.Drawing.Color.Black,
							                    hAlignment,
							                    vAlignment,
							                    FTComponent.ComponentGraphics.FTTextBox.TextType._e186_
                                    );
					        }
					        else
						        symKlemmenPotentialText.GraphProps.visible = true;

					        symKlemmenPotentialText.GraphProps.text_box.attributeIds = new long[] { at_lev.ID };
					        symKlemmenPotentialText.GraphProps.text_box.lines = new string[] { term.connlink.level.ToString() };

					        if (!Components.Contains(symKlemmenPotentialText))
						        Components.Add(symKlemmenPotentialText);
				        	
					        term._f3421_(FTConst.TerminalLevel, symKlemmenPotentialText);
					        symKlemmenPotentialText.GraphProps.GetTextBounds();

				        }
				        else
				        {
					        FTComponent symKlemmenPotentialText = term._f344d_(FTConst.TerminalLevel);
					        if (symKlemmenPotentialText != null)
						        symKlemmenPotentialText.GraphProps.visible = false;
				        }
                }
                catch
                {
                }
            }
            catch
            {
            }
	        
            // Exceptions in the slot handling are swallowed, so result may be null even when a
            // slot in another circuit was partly changed.
            return result;
        }

        public static ComponentList<FTComponent> AddMissingBlocks( ComponentList<FTComponent> Components, FTCircuit ref_circ, FTProject prj, ref bool modified, FTKB kb, System.ComponentModel.BackgroundWorker worker )
        {
            return Components;
		}

        /// <summary>
        /// Resolves component IDs first in circ and then in the project. IDs that cannot be
        /// resolved are skipped, and the input order is kept.
        /// </summary>
        public static FTComponent[] GetLinkedComponents(long[] links, FTCircuit circ, FTProject prj)
        {
            if (links == null)
            {
                return null;
            }
		    try
		    {
                var comps = new List<FTComponent>();

                foreach (var link in links)
                {
				    // A null circ throws here, and the catch returns null.
				    FTComponent rcomp = circ.FindComponent(link);
				    
					if (rcomp == null && prj != null)
                    {
                        // The project search also reports the owning circuit, which is not needed
                        // here and is discarded.
                        rcomp = prj.FindComponent(link, out var _);
                    }

					if (rcomp != null)
                    {
                        comps.Add(rcomp);
                    }
                }
				
				// Returns null rather than an empty array when no ID resolves. An ID listed twice
				// yields the component twice.
				return comps.Count > 0 ? comps.ToArray() : null;
		    }
		    catch
		    {
		    }
            return null;
	    }

    }
}
