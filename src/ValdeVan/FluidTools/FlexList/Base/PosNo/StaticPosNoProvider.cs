/*
 * Assigns position numbers to objects that share a product. An internal flex list groups the
 * objects by its criterion columns, StaticPosNoCache holds the resulting entries, and the
 * numbering methods return a map from object id to PosNoValue for the caller to apply. The list
 * definition fixes the column layout. After any insert, remove, exchange or required change of a
 * criterion column, the recomputed column indices must be pushed into Cache so that list and cache
 * stay aligned. The numbering methods call UpdateCache with a root object before they walk the
 * entries. Contents of a removed criterion column are kept, keyed by heading plus content, until
 * the next UpdateCache. Most failures are traced and yield null, false or -1.
 */
namespace ValdeVan.FluidTools.FlexList.Base.PosNo
{

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using ValdeVan.FluidTools.Table.Base;
    using ValdeVan.EvviVan.FlexList.Base;
    using ValdeVan.FluidTools.FlexList.Base.IO;
    using ValdeVan.FluidTools.FlexList.Base.PDFExporter;


    /// <summary>
    /// Holds one numbering configuration: the grouping list, the cache of grouped entries, the
    /// numeral generator and the display flags. CreateCopy gives the new provider its own copies of
    /// list, cache and generator. It does not carry over the preserved column contents, so a copy
    /// starts with nothing to restore.
    /// </summary>
    public class StaticPosNoProvider
    {
        /// <summary>
        /// One attribute assignment for one object: the attribute name (always PosNoAttributeName
        /// here), the number to write, which may be null when Renumber clears a number, and a
        /// comment. It is used as the value type of every result map this class returns.
        /// </summary>
        public class PosNoValue
        {
            public string Name { get; set; }

            public string Value { get; set; }

            public string Comment { get; set; }


            public PosNoValue(string name, string value, string comment)
            {
                this.Name = name;
                this.Value = value;
                this.Comment = comment;
            }


            /// <summary>
            /// Reached only through CreateCopy. It copies the three string references, and since
            /// strings are immutable the copy cannot be changed through the original.
            /// </summary>
            protected PosNoValue(PosNoValue copy)
            {
                this.Name = copy.Name;
                this.Value = copy.Value;
                this.Comment = copy.Comment;
            }


            public PosNoValue CreateCopy()
            {
                PosNoValue   copy   = new PosNoValue(this);
                return copy;
            }


            /// <summary>
            /// Prints each null part as the text "null", so a value built from ("~PosNo", "20",
            /// null) prints as "~PosNo = 20 [null]".
            /// </summary>
            public override string ToString()
            {
                string   desc   = string.Format("{0} = {1} [{2}]", this.Name ?? "null", this.Value ?? "null", this.Comment ?? "null");
                return desc;
            }
        }


        /// <summary>
        /// Options for Renumber. With both flags false, which is the default, user-defined entries
        /// keep their numbers and are reserved, and every other entry is numbered again from
        /// scratch. KeepExistingNumbers additionally keeps and reserves every entry that already
        /// has a number.
        /// </summary>
        public class RenumberSettings
        {
            public bool RenumberUserDefined { get; set; }

            public bool KeepExistingNumbers { get; set; }


            public RenumberSettings()
            {
            }


            protected RenumberSettings(RenumberSettings copy)
            {
                this.RenumberUserDefined = copy.RenumberUserDefined;
                this.KeepExistingNumbers = copy.KeepExistingNumbers;
            }


            public RenumberSettings CreateCopy()
            {
                RenumberSettings   copy   = new RenumberSettings(this);
                return copy;
            }
        }


        /// <summary>
        /// Heading text of the helper column. UserDefinedColumnIndex locates that column by this
        /// exact text, and PositionNumberReportTemplate removes it from the report copy.
        /// </summary>
        private static readonly string UserDefinedHeader = "user-defined";

        /// <summary>
        /// Grouping list that defines the column layout for the cache. It is null only when
        /// CreateDefaultListDefinitionForPosNoGeneration failed, or when a copy failed before this
        /// field was reached. The index getters then report -1 or empty arrays.
        /// </summary>
        readonly protected FlexListDefinition   m_ListDefinitionForPosNoGeneration;
        /// <summary>
        /// Backing field for NumberGenerator; it stays null until the getter first creates the
        /// default generator.
        /// </summary>
        INumeralSystem                          m_NumberGenerator;
        /// <summary>
        /// Last cache contents of removed criterion columns, keyed by GetColumnKey.
        /// RemoveProductCriterion creates and fills it, InsertProductCriterion reads it, and
        /// UpdateCache clears it because those contents no longer match a freshly evaluated cache.
        /// </summary>
        Dictionary<string, List<string>>        m_PreservedCriteriaColumnContentsCache;


        /// <summary>
        /// The custom name wins only when it is non-empty, so null, empty and the default text all
        /// mean the default. The setter goes through ChangeUserAttributeName, which also retitles
        /// the list column and rewrites its content.
        /// </summary>
        public string PosNoAttributeName
        {
            get
            {
                string   result = string.IsNullOrEmpty(this.m_CustomPosNoAttributeName) ? this.DefaultPosNoAttributeName : this.m_CustomPosNoAttributeName;
                return result;
            }
            set
            {
                this.ChangeUserAttributeName(value);
            }
        }

        /// <summary>
        /// Comment attached to every PosNoValue this class creates, including the values produced
        /// for user-defined numbers.
        /// </summary>
        public string AutoComment { get; } = "<auto>";

        /// <summary>
        /// Also true after the name was set back to the default text, because
        /// ChangeUserAttributeName then stores null.
        /// </summary>
        public bool UsesDefaultAttributeName
        {
            get
            {
                bool     result = string.IsNullOrEmpty(this.m_CustomPosNoAttributeName);
                return result;
            }
        }

        /// <summary>
        /// When false, DeterminePositionNumbersFor, Renumber,
        /// IdentifySameProductsToSetUserDefinedPosNo and
        /// IdentifyChangesNeededToReachConsistenPositionNumbers return null before touching the
        /// cache. The column editing methods do not check it.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// This flag, LabelAlignment and LabelFrameStyle are only stored, copied and compared in
        /// this class.
        /// </summary>
        public bool ShowPositionNumbers { get; set; }

        public Alignment LabelAlignment { get; set; } = Alignment.NorthWest;

        public FrameShape LabelFrameStyle { get; set; } = FrameShape.RoundedRectangle;

        /// <summary>
        /// Checked only by DeterminePositionNumbersFor; Renumber and the user-defined path number
        /// entries regardless of it.
        /// </summary>
        public bool AutoNumberNewObjects { get; set; } = true;

        /// <summary>
        /// Passed to every Cache.Update call, from both UpdateCache and ResetCache.
        /// </summary>
        public bool KeepUnusedEntries { get; set; } = true;

        /// <summary>
        /// Built in the constructor from the column indices of the list. Its index fields are
        /// afterwards assigned directly by the column editing methods, so it is never rebuilt when
        /// the layout changes.
        /// </summary>
        public StaticPosNoCache Cache { get; protected set; }

        /// <summary>
        /// Creates the default generator on first read: empty prefix and postfix, StartValue 10,
        /// Increment 10, Digits 0. Any read, including the one in IsEqualTo or in the copy
        /// constructor on the source object, triggers this creation.
        /// </summary>
        public INumeralSystem NumberGenerator
        {
            get
            {
                if (this.m_NumberGenerator == null)
                {
                    this.m_NumberGenerator = new PrefixPostfixNumericNumberer() { Prefix = "", Postfix = "", StartValue = 10, Increment = 10, Digits = 0 };
                }
                INumeralSystem  generator  = this.m_NumberGenerator;
                return generator;
            }
            set
            {
                this.m_NumberGenerator = value;
            }
        }

        /// <summary>
        /// Static, so a change affects every provider created afterwards; existing lists keep their
        /// widths. With 100 the default columns get 75, 25, 100, 75, 100, 100, 110, 50, 125 and
        /// 100. The user-defined and count widths use integer division, so a value of 90 gives 22
        /// and 45 rather than 22.5 and 45.
        /// </summary>
        public static int           DefaultColumnWidth { get; set;  } = 100;

        /// <summary>
        /// Found by heading text on each read, so it follows column moves and insertions. It is -1
        /// when the list is null or no heading equals the current attribute name.
        /// </summary>
        public int                  PosNoColumnIndex
        {
            get
            {
                int posNoColumnIndex;

                if (this.m_ListDefinitionForPosNoGeneration != null)
                {
                    List<string>   headings = this.m_ListDefinitionForPosNoGeneration.View.GetAllColumnHeadings();
                    posNoColumnIndex = headings.IndexOf(this.PosNoAttributeName);
                }
                else
                {
                    posNoColumnIndex = -1;
                }

                return posNoColumnIndex;
            }
        }

        /// <summary>
        /// Recomputed on each read, in ascending column order, as the columns whose subentry
        /// function is exactly "group", excluding the position number column. The default layout
        /// yields {2, 3, 4, 5, 6}.
        /// </summary>
        public int[]    ProductCriteriaColumnIndices
        {
            get
            {
                List<int>   criteriaIndizes     = new List<int>();

                if (this.m_ListDefinitionForPosNoGeneration != null)
                {
                    for (int n = 0;  n < this.m_ListDefinitionForPosNoGeneration.View.Columns.Count;  ++n)
                    {
                        // Identify only product criteria at this place
                        if (this.IsProductCriterionColumn(n) == true)
                        {
                            criteriaIndizes.Add(n);
                        }
                    }
                }

                int[]       values  = criteriaIndizes.ToArray();
                return values;
            }
        }

        /// <summary>
        /// Criterion columns whose Tag holds true. The default layout yields {2, 3}, the part
        /// number and supplier columns.
        /// </summary>
        public int[]    RequiredCriteriaColumnIndices
        {
            get
            {
                List<int>   criteriaIndizes     = new List<int>();

                if (this.m_ListDefinitionForPosNoGeneration != null)
                {
                    for (int n = 0;  n < this.m_ListDefinitionForPosNoGeneration.View.Columns.Count;  ++n)
                    {
                        if ((this.IsProductCriterionColumn(n) == true) && (this.IsRequiredProductCriterion(n) == true))
                        {
                            criteriaIndizes.Add(n);
                        }
                    }
                }

                int[]       values  = criteriaIndizes.ToArray();
                return values;
            }
        }

        /// <summary>
        /// Criterion columns whose Tag is false, null or unreadable. The default layout yields {4,
        /// 5, 6}.
        /// </summary>
        public int[]    OptionalCriteriaColumnIndices
        {
            get
            {
                List<int>   criteriaIndizes     = new List<int>();

                if (this.m_ListDefinitionForPosNoGeneration != null)
                {
                    for (int n = 0;  n < this.m_ListDefinitionForPosNoGeneration.View.Columns.Count;  ++n)
                    {
                        if ((this.IsProductCriterionColumn(n) == true) && (this.IsRequiredProductCriterion(n) == false))
                        {
                            criteriaIndizes.Add(n);
                        }
                    }
                }

                int[]       values  = criteriaIndizes.ToArray();
                return values;
            }
        }

        /// <summary>
        /// Located by the fixed helper heading; it is 1 in the default layout and -1 when the list
        /// is null or the heading is absent.
        /// </summary>
        public int      UserDefinedColumnIndex
        {
            get
            {
                int userDefinedColumnIndex;

                if (this.m_ListDefinitionForPosNoGeneration != null)
                {
                    List<string>   headings = this.m_ListDefinitionForPosNoGeneration.View.GetAllColumnHeadings();
                    userDefinedColumnIndex = headings.IndexOf(StaticPosNoProvider.UserDefinedHeader);
                }
                else
                {
                    userDefinedColumnIndex = -1;
                }

                return userDefinedColumnIndex;
            }
        }

        /// <summary>
        /// Returns a new array that holds the same column property objects as the list, so changing
        /// an element changes the list, while changing the array does not.
        /// </summary>
        public FlexListColumnProperties[]   Columns
        {
            get
            {
                FlexListColumnProperties[]   results;

                if (this.m_ListDefinitionForPosNoGeneration == null)
                {
                    results = new FlexListColumnProperties[] { };
                }
                else
                {
                    List<FlexListColumnProperties>   columns    = new List<FlexListColumnProperties>(this.m_ListDefinitionForPosNoGeneration.View.Columns.Count);

                    foreach (FlexListColumnProperties props in this.m_ListDefinitionForPosNoGeneration.View.Columns)
                    {
                        columns.Add(props);
                    }

                    results = columns.ToArray();
                }

                return results;
            }
        }

        /// <summary>
        /// Builds a report copy without the helper column, with default borders on every main cell
        /// and a font size of 8. The provider's own list is never modified. Any exception during
        /// this, for example from removing the helper column, yields null.
        /// </summary>
        public FlexListDefinition   PositionNumberReportTemplate
        {
            get
            {
                FlexListDefinition   result;

                if (this.m_ListDefinitionForPosNoGeneration == null)
                {
                    result = null;
                }
                else
                {
                    try
                    {
                        FlexListDefinition   temp = this.m_ListDefinitionForPosNoGeneration.CreateCopy();
                        temp.View.Columns.RemoveAt(this.UserDefinedColumnIndex);
                        foreach (CellBase cell in temp.View.MainCells)
                        {
                            cell.Borders.SetAllBorders(CellBorder.Default);
                        }
                        temp.View.CellStyle.FontSizeInCm = 8;
                        result = temp;
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine("Exception in StaticPosNoProvider.PositionNumberReportTemplate_get: " + exc.Message);
                        result = null;
                        goto FailSafe;
                    }
                }

                FailSafe: ;
                return result;
            }
        }

        /// <summary>
        /// Fixed after construction; only the constructors assign it, and a null or empty
        /// constructor argument keeps "~PosNo".
        /// </summary>
        public string   DefaultPosNoAttributeName { get; } = "~PosNo";

        /// <summary>
        /// Null or empty means the default name is in use; ChangeUserAttributeName is the only
        /// writer apart from the copy constructor.
        /// </summary>
        string          m_CustomPosNoAttributeName;


        public StaticPosNoProvider(string defaultAttributeName)
        {
            if (string.IsNullOrEmpty(defaultAttributeName) == false)
            {
                this.DefaultPosNoAttributeName = defaultAttributeName;
            }

            // The list must exist before the cache, because the cache receives the position
            // number, required, optional and user-defined column indices computed from it. No
            // custom name is set yet, so the column heading is the default name.
            this.m_ListDefinitionForPosNoGeneration = this.CreateDefaultListDefinitionForPosNoGeneration();
            this.Cache = new StaticPosNoCache(this.PosNoColumnIndex, this.RequiredCriteriaColumnIndices, this.OptionalCriteriaColumnIndices, this.UserDefinedColumnIndex);
        }


        /// <summary>
        /// If any step throws, the exception is traced and the fields not yet assigned keep their
        /// initial values; for example, a source without a cache leaves the list definition null.
        /// Preserved column contents are not copied.
        /// </summary>
        protected StaticPosNoProvider(StaticPosNoProvider copy)
        {
            try
            {
                this.DefaultPosNoAttributeName = copy.DefaultPosNoAttributeName;
                this.m_CustomPosNoAttributeName = copy.m_CustomPosNoAttributeName;
                this.IsEnabled = copy.IsEnabled;
                this.AutoNumberNewObjects = copy.AutoNumberNewObjects;
                this.KeepUnusedEntries = copy.KeepUnusedEntries;
                this.ShowPositionNumbers = copy.ShowPositionNumbers;
                this.LabelAlignment = copy.LabelAlignment;
                this.LabelFrameStyle = copy.LabelFrameStyle;

                // The cache is copied before the list, and the NumberGenerator read on the source
                // creates its default generator if it had none.
                this.Cache = copy.Cache.CreateCopy();
                this.m_ListDefinitionForPosNoGeneration = copy.m_ListDefinitionForPosNoGeneration.CreateCopy();
                this.NumberGenerator = copy.NumberGenerator.CreateCopy();
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.ctor(StaticPosNoProvider2): " + exc.Message);
            }
        }


        public StaticPosNoProvider  CreateCopy()
        {
            StaticPosNoProvider  copy = new StaticPosNoProvider(this);
            return copy;
        }


        #region Helper methods
        /// <summary>
        /// The seven object selections share one filter criterion, display-in-parts-list equal to
        /// "true". With a new definition that starts with one column, the layout becomes: position
        /// number 0, helper 1, criteria 2 to 6, quantity 7, designation 8, location 9. Sort level 0
        /// therefore uses columns 2, 3 and 8. Failure returns null.
        /// </summary>
        internal virtual FlexListDefinition     CreateDefaultListDefinitionForPosNoGeneration()
        {
            FlexListDefinition   result;

            try
            {
                FlexListDefinition   listDef    = new FlexListDefinition()
                                                  {
                                                      SideBySide            = true,
                                                      SortResult            = true,
                                                      GroupResult     = true,
                                                      IncompleteSubSelections     = true,

                                                      Ident                 = "static-pos-nr-list",
                                                      Name                  = "Internal list for pos.no. creation.",
                                                  };

                List<FlexListFilterCriterion>   filterCriteria  = new List<FlexListFilterCriterion>(1)
                                                                   {
                                                                       new FlexListFilterCriterion()
                                                                       {
                                                                           Property         = "display-in-parts-list",
                                                                           Operator1         = FilterOperator.EQ,
                                                                           Value1     = "true",
                                                                       },
                                                                   };
                // The same filterCriteria list object is handed to every Filter created below.
                listDef.ObjectSelections.Add(new FlexListObjectSelection("main-component") { Filter = new Filter("", filterCriteria) });
                listDef.ObjectSelections.Add(new FlexListObjectSelection("sub-component") { Filter = new Filter("", filterCriteria) });
                listDef.ObjectSelections.Add(new FlexListObjectSelection("pneumatic-line") { Filter = new Filter("", filterCriteria) });
                listDef.ObjectSelections.Add(new FlexListObjectSelection("hydraulic-line") { Filter = new Filter("", filterCriteria) });
                listDef.ObjectSelections.Add(new FlexListObjectSelection("electrical-line") { Filter = new Filter("", filterCriteria) });
                listDef.ObjectSelections.Add(new FlexListObjectSelection("terminal-strip") { Filter = new Filter("", filterCriteria) });
                listDef.ObjectSelections.Add(new FlexListObjectSelection("cable") { Filter = new Filter("", filterCriteria) });

                FlexListColumnProperties        colProps;

                // Column 0 becomes the position number column. Its content has the form
                // user-attribute[name], which ChangeUserAttributeName later rewrites in the same
                // form.
                colProps = (FlexListColumnProperties) listDef.View.Columns[0];
                    colProps.Heading        = this.PosNoAttributeName;
                    colProps.SubentryFunction = "min";
                    colProps.Width          = StaticPosNoProvider.DefaultColumnWidth * 0.75;
                    listDef.View.SetColumnContent(0, "user-attribute[" + this.PosNoAttributeName + "]");

                // The helper column has empty content. Its heading is what UserDefinedColumnIndex
                // searches for.
                colProps = (FlexListColumnProperties) listDef.View.Columns.Add();
                    colProps.Heading        = StaticPosNoProvider.UserDefinedHeader;
                    colProps.SubentryFunction = "min";
                    colProps.Width          = StaticPosNoProvider.DefaultColumnWidth / 4;
                    listDef.View.SetColumnContent(listDef.View.Columns.Count - 1, "");

                // As default use some common product criteria for pos.no.-generation (which in fact use
                // the part number in default case!)
                this.AddProductCriterionColumn(listDef, "~DKIPartNumber", true, StaticPosNoProvider.DefaultColumnWidth);
                // Only part number and supplier pass required = true, so the default layout has
                // two required and three optional criteria; the flag ends up in the column Tag.
                this.AddProductCriterionColumn(listDef, "~DKISupplier", true, StaticPosNoProvider.DefaultColumnWidth*0.75);
                this.AddProductCriterionColumn(listDef, "~DKIIdentCode1", false, StaticPosNoProvider.DefaultColumnWidth);
                this.AddProductCriterionColumn(listDef, "~DKIIdentCode2", false, StaticPosNoProvider.DefaultColumnWidth);
                this.AddProductCriterionColumn(listDef, "~DKICustomPartNumber", false, StaticPosNoProvider.DefaultColumnWidth*1.1);

                // The only "sum" column. Because its subentry function is neither empty, "group"
                // nor "list", GetSortableColumns drops it.
                colProps = (FlexListColumnProperties) listDef.View.Columns.Add();
                    colProps.Heading        = "~ColumnHeaderNumberOfItems";
                    colProps.SubentryFunction = "sum";
                    colProps.Width          = StaticPosNoProvider.DefaultColumnWidth / 2;
                    listDef.View.SetColumnContent(listDef.View.Columns.Count - 1, "quantity");

                colProps = (FlexListColumnProperties) listDef.View.Columns.Add();
                    colProps.Heading        = "~ObjectID";
                    colProps.SubentryFunction = "list";
                    colProps.Width          = StaticPosNoProvider.DefaultColumnWidth*1.25;
                    listDef.View.SetColumnContent(listDef.View.Columns.Count - 1, "designation");

                colProps = (FlexListColumnProperties) listDef.View.Columns.Add();
                    colProps.Heading        = "~TitleLocation";
                    colProps.SubentryFunction = "list";
                    colProps.Width          = StaticPosNoProvider.DefaultColumnWidth;
                    listDef.View.SetColumnContent(listDef.View.Columns.Count - 1, "location");

                // The third key is computed after every column was added, so Count - 2 selects the
                // designation column, which is 8 in the default layout.
                listDef.View.Sorting.Levels.Add(0, new FlexListSortCriteriaList()
                                                    {
                                                        new FlexListSortColumnInfo(2),
                                                        new FlexListSortColumnInfo(3),
                                                        new FlexListSortColumnInfo(listDef.View.Columns.Count - 2),
                                                    });

                result = listDef;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.CreateDefaultListDefinitionForPosNoGeneration: " + exc.Message);
                // A null result leaves the provider without a list. The constructor then builds
                // the cache with index -1 and empty criterion arrays.
                result = null;
                goto FailSafe;
            }

            FailSafe: ;
            return result;
        }


        /// <summary>
        /// The ProductCriterion only carries the values into the column. The required flag is
        /// stored as a boxed bool in Tag, where IsRequiredProductCriterion reads it back, and the
        /// column content comes from the criterion's ColumnHeader, which this method does not set.
        /// </summary>
        private void AddProductCriterionColumn(FlexListDefinition flexListDefinition, string heading, bool required, double width)
        {
            ProductCriterion    criterion   = new ProductCriterion()
                                              {
                                                  FieldName = heading,
                                                  IsRequired = required,
                                                  ColumnWidth = width,
                                              };
            FlexListColumnProperties    colProps = (FlexListColumnProperties) flexListDefinition.View.Columns.Add();
                colProps.Heading            = criterion.FieldName;
                colProps.SubentryFunction     = "group";
                colProps.Width              = criterion.ColumnWidth;
                colProps.Tag                = criterion.IsRequired;
                flexListDefinition.View.SetColumnContent(flexListDefinition.View.Columns.Count - 1, criterion.ColumnHeader);
        }


        #region Equality
        /// <summary>
        /// Compares in a fixed order and stops at the first difference. The attribute names and
        /// DefaultColumnWidth are not compared directly, only through the list definitions. A null
        /// cache on this side with a non-null one on the other is unequal, while the reverse case
        /// is left to Cache.IsEqualTo. The flag is passed on to the cache comparison, and any
        /// exception gives false.
        /// </summary>
        public bool     IsEqualTo(StaticPosNoProvider other, bool compareOnlyUserDefinedAndUnusedEntriesWithinTheCache = false)
        {
            bool  isEqual;

            try
            {
                if (other == null)
                {
                    isEqual = false;
                }
                else if (object.ReferenceEquals(this, other) == true)
                {
                    isEqual = true;
                }
                else if (this.IsEnabled != other.IsEnabled)
                {
                    isEqual = false;
                }
                else if (this.ShowPositionNumbers != other.ShowPositionNumbers)
                {
                    isEqual = false;
                }
                else if (this.LabelAlignment != other.LabelAlignment)
                {
                    isEqual = false;
                }
                else if (this.LabelFrameStyle != other.LabelFrameStyle)
                {
                    isEqual = false;
                }
                else if (this.AutoNumberNewObjects != other.AutoNumberNewObjects)
                {
                    isEqual = false;
                }
                else if (this.KeepUnusedEntries != other.KeepUnusedEntries)
                {
                    isEqual = false;
                }
                else if (this.NumberGenerator.IsEqualTo(other.NumberGenerator) == false)
                {
                    isEqual = false;
                }
                else if ((this.Cache == null) && (other.Cache != null))
                {
                    isEqual = false;
                }
                else if ((this.Cache != null) && (this.Cache.IsEqualTo(other.Cache, compareOnlyUserDefinedAndUnusedEntriesWithinTheCache) == false))
                {
                    isEqual = false;
                }
                else if ((this.m_ListDefinitionForPosNoGeneration == null) && (other.m_ListDefinitionForPosNoGeneration != null))
                {
                    isEqual = false;
                }
                else if ((this.m_ListDefinitionForPosNoGeneration != null) && (this.m_ListDefinitionForPosNoGeneration.IsEqualTo(other.m_ListDefinitionForPosNoGeneration) == false))
                {
                    isEqual = false;
                }
                else
                {
                    // Success
                    isEqual = true;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.IsEqualTo: " + exc.Message);
                isEqual = false;
                goto FailSafe;
            }

            FailSafe: ;
            return isEqual;
        }
        #endregion


        #region Use
        /// <summary>
        /// Returns null for no ids, a null root, a disabled provider or AutoNumberNewObjects off.
        /// Otherwise it refreshes the cache and returns numbers only for entries that contain a
        /// requested id. An entry without a number gets the next one, and then all its ids are
        /// returned. Example: the biggest number is 3, the entry holds ids {7, 8}, and 7 is
        /// requested, so the numeral for 4 goes to both 7 and 8.
        /// </summary>
        public Dictionary<long, PosNoValue>     DeterminePositionNumbersFor(long[] ftObjectIDs, IFlexListObject rootObject)
        {
            Dictionary<long, PosNoValue>     result;

            if ((ftObjectIDs == null) || (ftObjectIDs.Length == 0))
            {
                result = null;
            }
            else if (rootObject == null)
            {
                result = null;
            }
            else if (this.IsEnabled == false)
            {
                result = null;
            }
            else if (this.AutoNumberNewObjects == false)
            {
                result = null;
            }
            else
            {
                try
                {
                    // The cache must reflect the current objects before the biggest existing
                    // number is read from it.
                    this.UpdateCache(rootObject);

                    // GenerateNextPositionNumber increments before it formats, so the first new
                    // number uses the biggest value plus one, and an empty cache starts at 1.
                    int                     autoIndex   = this.DetermineBiggestPositionNumber();
                    Dictionary<long, PosNoValue>     values      = new Dictionary<long, PosNoValue>();

                    foreach (StaticPosNoCacheEntry entryToModify in this.Cache)
                    {
                        List<long>    ids         = entryToModify.GetPosNoAddresses();
                        // Entries without object addresses cannot receive a number and are passed
                        // over.
                        if ((ids == null) || (ids.Count == 0))
                        {
                            continue;
                        }

                        // Entries whose criteria are not valid are left unnumbered and contribute
                        // nothing to the result.
                        if (entryToModify.ContainsValidCriteria() == false)
                        {
                            continue;
                        }

                        // The cached number of the entry. The loop below fills it at most once,
                        // because after the first generation posNo is no longer empty.
                        string   posNo           = entryToModify.m_PosNo;
                        bool     wasGeneratedNow = false;
                        foreach (long id in ftObjectIDs)
                        {
                            if (ids.Contains(id) == false)
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(posNo) == true)
                            {
                                posNo = this.GenerateNextPositionNumber(ref autoIndex);
                                wasGeneratedNow = true;

                                entryToModify.m_PosNo = posNo;
                            }

                            // A repeated id in ftObjectIDs, or an id listed by two entries, makes
                            // Dictionary.Add throw, and the whole call then returns null.
                            values.Add(id, new PosNoValue(this.PosNoAttributeName, posNo, this.AutoComment));
                        }

                        // HINT: If generated meanwhile with given object ids not covered results update
                        //       invalid cache entries ... but keep the position number.
                        if (wasGeneratedNow == true)
                        {
                            // Adds the ids of the entry that were not requested, skipping those
                            // already added by the loop above.
                            foreach (long id in ids)
                            {
                                if (values.ContainsKey(id) == false)
                                {
                                    values.Add(id, new PosNoValue(this.PosNoAttributeName, posNo, this.AutoComment));
                                }
                            }
                        }
                    }

                    result = values;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Exception in StaticPosNoProvider.DeterminePositionNumbersFor: " + exc.Message);
                    result = null;
                    goto FailSafe;
                }
            }

            FailSafe: ;
            return result;
        }


        /// <summary>
        /// Returns null for a null root, a disabled provider or a missing list, and a null settings
        /// object means the defaults. Numbering restarts at index 1. Entries skipped because of the
        /// settings keep their numbers and do not appear in the result. Every other entry gets a
        /// fresh number that avoids the reserved ones, or null when its criteria are invalid.
        /// </summary>
        public Dictionary<long, PosNoValue>     Renumber(IFlexListObject rootObject, RenumberSettings settings)
        {
            Dictionary<long, PosNoValue>     result;

            if (rootObject == null)
            {
                result = null;
            }
            else if (this.IsEnabled == false)
            {
                result = null;
            }
            else if (this.m_ListDefinitionForPosNoGeneration == null)
            {
                result = null;
            }
            else
            {
                if (settings == null)
                {
                    settings = new RenumberSettings();
                }

                try
                {
                    this.UpdateCache(rootObject);

                    int                     autoIndex   = 0;
                    // Collected after UpdateCache, so the reserved numbers come from the refreshed
                    // entries and follow the same skip rules as the loop below.
                    List<string>            userNumbers = this.CollectReservedPositionNumbers(settings);
                    Dictionary<long, PosNoValue>     values      = new Dictionary<long, PosNoValue>();

                    foreach (StaticPosNoCacheEntry entryToModify in this.Cache)
                    {
                        // These two tests match CollectReservedPositionNumbers, so every skipped
                        // entry's number is reserved and cannot be handed out again.
                        if ((entryToModify.UserDefined == true) && (settings.RenumberUserDefined == false))
                        {
                            // Ignore m_UserDefined values ...
                            continue;
                        }
                        else if ((settings.KeepExistingNumbers == true) && (string.IsNullOrEmpty(entryToModify.m_PosNo) == false))
                        {
                            // If already numbered ignore this and keep it
                            continue;
                        }

                        string   posNo          = null;
                        if (entryToModify.ContainsValidCriteria() == true)
                        {
                            // HINT: Pos.no. "min" etc as group result may lead to pos.nos. which were already ignored above e.g. if no "group" on this value was defined
                            //       Therefore only regenerate if not userdefined ...
                            int     tryCount    = 0;
                            // Makes at most userNumbers.Count + 1 attempts, each using a new
                            // index. If the numerals for indices 1 and 2 are reserved, the third
                            // attempt accepts index 3. Skipped indices are not reused for later
                            // entries.
                            do
                            {
                                posNo = this.GenerateNextPositionNumber(ref autoIndex);
                                if (userNumbers.Contains(posNo) == true)
                                {
                                    posNo = null;
                                }
                                ++tryCount;
                            }
                            while ((posNo == null) && (tryCount <= userNumbers.Count));
                        }
                        // Also stores null, which clears the number of an entry with invalid
                        // criteria or of one whose attempts all hit reserved numerals.
                        entryToModify.m_PosNo = posNo;

                        // Null numbers are returned as well, so the caller can clear the attribute
                        // on those objects.
                        foreach (long id in entryToModify.GetPosNoAddresses())
                        {
                            values.Add(id, new PosNoValue(this.PosNoAttributeName, posNo, this.AutoComment));
                        }
                    }

                    result = values;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Exception in StaticPosNoProvider.RenumberAll: " + exc.Message);
                    result = null;
                    goto FailSafe;
                }
            }

            FailSafe: ;
            return result;
        }


        /// <returns>NULL on failure; otherwise the position numbers to set (may be empty if no changes are possible)</returns>
        public Dictionary<long, PosNoValue>     IdentifySameProductsToSetUserDefinedPosNo(long referenceFtObjectID, string posNo, IFlexListObject rootObject)
        {
            // Returns null for a null root or a disabled provider. Otherwise only the first cache
            // entry that addresses the reference object is changed: it is marked user-defined,
            // takes posNo, and all its ids are returned. An empty map means no entry addresses the
            // object, or the entry's criteria are invalid.
            Dictionary<long, PosNoValue>     result;

            if (rootObject == null)
            {
                result = null;
            }
            else if (this.IsEnabled == false)
            {
                result = null;
            }
            else
            {
                try
                {
                    this.UpdateCache(rootObject);

                    Dictionary<long, PosNoValue>     values      = new Dictionary<long, PosNoValue>();

                    foreach (StaticPosNoCacheEntry entryToModify in this.Cache)
                    {
                        List<long>    ids         = entryToModify.GetPosNoAddresses();
                        if ((ids == null) || (ids.Count == 0))
                        {
                            continue;
                        }

                        if (ids.Contains(referenceFtObjectID) == true)
                        {
                            if (entryToModify.ContainsValidCriteria() == false)
                            {
                                // Cannot identify product with invalid settings, so no changes possible
                                result = values;
                                // Leaves the entry untouched and returns the still empty map
                                // instead of null.
                                goto EgressAtOnce;
                            }

                            // The user-defined mark makes Renumber skip and reserve this number
                            // unless RenumberUserDefined is set.
                            entryToModify.UserDefined = true;
                            entryToModify.m_PosNo = posNo;

                            foreach (long id in ids)
                            {
                                values.Add(id, new PosNoValue(this.PosNoAttributeName, posNo, this.AutoComment));
                            }

                            // Stops after the first match, so other entries that address the same
                            // object are not changed.
                            break;
                        }
                    }

                    result = values;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Exception in StaticPosNoProvider.IdentifySameProductsToSetUserDefinedPosNo: " + exc.Message);
                    result = null;
                    goto FailSafe;
                }
            }

            EgressAtOnce:
            FailSafe:  ;
            return result;
        }


        public Dictionary<long, PosNoValue>     IdentifyChangesNeededToReachConsistenPositionNumbers(IFlexListObject rootObject, out List<string> changedEntries)
        {
            // Assigned before any check, so callers get an empty list, not null, even when the
            // result is null.
            changedEntries = new List<string>(0);
            Dictionary<long, PosNoValue>     result;

            if (rootObject == null)
            {
                result = null;
            }
            else if (this.IsEnabled == false)
            {
                result = null;
            }
            else if (this.m_ListDefinitionForPosNoGeneration == null)
            {
                result = null;
            }
            else
            {
                try
                {
                    // Works on a copy, so the stored list keeps "min" on the position number
                    // column. A PosNoColumnIndex of -1 makes the cast throw, and the method then
                    // returns null.
                    FlexListDefinition   temp = this.m_ListDefinitionForPosNoGeneration.CreateCopy();
                        ((FlexListColumnProperties) temp.View.Columns[this.PosNoColumnIndex]).SubentryFunction  = "group";        // MIMIC lists with special pos.nos.

                    // The evaluation result is only compared; this.Cache is not replaced by it.
                    StaticPosNoCache         updatedCache   = this.Cache.EvaluateList(temp, rootObject);
                    Dictionary<long, PosNoValue>     deltaValues    = new Dictionary<long, PosNoValue>();

                    foreach (StaticPosNoCacheEntry newEntry in updatedCache)
                    {
                        StaticPosNoCacheEntry   oldEntry;

                        // New entries without a matching old entry are ignored. For a match, the
                        // numbers are compared by ordinal, so case and trailing spaces count as
                        // differences.
                        if (this.Cache.TryGetEntry(newEntry, out oldEntry) == true)
                        {
                            if (string.Equals(newEntry.m_PosNo, oldEntry.m_PosNo, StringComparison.Ordinal) == false)
                            {
                                foreach (long id in newEntry.GetPosNoAddresses())
                                {
                                    // Maps each object of the new entry back to the old cached
                                    // number, which is the value that restores the previous
                                    // numbering.
                                    deltaValues.Add(id, new PosNoValue(this.PosNoAttributeName, oldEntry.m_PosNo, this.AutoComment));
                                }

                                changedEntries.Add(oldEntry.ToString());
                            }
                        }
                    }

                    result = deltaValues;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Exception in StaticPosNoProvider.IdentifyChangesNeededToReachConsistenPositionNumbers: " + exc.Message);
                    result = null;
                    goto FailSafe;
                }
            }

            FailSafe: ;
            return result;
        }
        #endregion


        /// <summary>
        /// Unlike UpdateCache, this passes a null root and leaves the preserved column contents
        /// untouched.
        /// </summary>
        public void     ResetCache()
        {
            this.Cache.Update(this.m_ListDefinitionForPosNoGeneration, null, this.KeepUnusedEntries);
        }


        /// <summary>
        /// A null root leaves both the cache and the preserved contents unchanged.
        /// </summary>
        public void     UpdateCache(IFlexListObject rootObject)
        {
            if (rootObject == null)
            {
                goto FailSafe;
            }

            // Cleared because the refreshed cache no longer matches the stored contents; after
            // this call a removed criterion cannot be restored by re-inserting it.
            if (this.m_PreservedCriteriaColumnContentsCache != null)
            {
                this.m_PreservedCriteriaColumnContentsCache.Clear();
            }

            this.Cache.Update(this.m_ListDefinitionForPosNoGeneration, rootObject, this.KeepUnusedEntries);

            FailSafe: ;
        }


        /// <summary>
        /// Retitles the position number column and rewrites its content. Example: with default
        /// "~PosNo", setting "Pos" changes the heading to "Pos" and the cell content to
        /// user-attribute[Pos]. The column does not move, so the cache indices stay valid and are
        /// not refreshed. Exceptions are only traced.
        /// </summary>
        public void     ChangeUserAttributeName(string value)
        {
            try
            {
                // Read before the name changes, because PosNoColumnIndex searches for the current
                // name and would return -1 once the new name is set.
                int         posNodColIndex  = this.PosNoColumnIndex;
                    // <-- Using the "old" pos.no generation attribute!
                string      posNoOldValue   = this.PosNoAttributeName;
                if (string.Equals(this.DefaultPosNoAttributeName, value, StringComparison.Ordinal) == true)
                {
                    this.m_CustomPosNoAttributeName = null;      // Set to default
                }
                else
                {
                    this.m_CustomPosNoAttributeName = value;
                }
                // <-- Using the "new" pos.no generation attribute!
                string      posNoNewValue   = this.PosNoAttributeName;

                // Also hit when null or empty is set while the default is already in effect, since
                // both map to the same effective name.
                if (string.Equals(posNoOldValue, posNoNewValue, StringComparison.Ordinal) == true)
                {
                    goto NothingChanged;
                }

                // Without a position number column there is nothing to retitle, but the new name
                // is still kept.
                if (posNodColIndex == -1)
                {
                    goto NothingChanged;
                }

                // List may not exist yet...
                string      heading         = posNoNewValue;
                string      content         = "user-attribute[" + posNoNewValue + "]";

                if (this.m_ListDefinitionForPosNoGeneration != null  &&  this.m_ListDefinitionForPosNoGeneration.View != null)
                {
                    ((FlexListColumnProperties) this.m_ListDefinitionForPosNoGeneration.View.Columns[posNodColIndex]).Heading = posNoNewValue;

                    // The content is written to the main cell in the position row of that column,
                    // and the heading assignment above keeps PosNoColumnIndex able to find the
                    // column under its new name.
                    int     posNoRowIndex   = this.m_ListDefinitionForPosNoGeneration.View.GetPositionRowIndex();
                    this.m_ListDefinitionForPosNoGeneration.View.GetMainCell(posNoRowIndex, posNodColIndex).Content = content;
                }

                NothingChanged: ;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider2.ChangeUserAttributeName: " + exc.Message);
            }
        }


        #region UserInterface methods
        /// <summary>
        /// Returns the original list indices of the columns offered for sorting, and through
        /// flexListView a copied view holding just those columns, so view column i belongs to
        /// result[i]. Column 0 and any column with a subentry function other than empty, "group" or
        /// "list" are dropped. The default layout yields {2, 3, 4, 5, 6, 8, 9}.
        /// </summary>
        public List<int>    GetSortableColumns(out FlexListView flexListView)
        {
            flexListView = null;

            List<int>    result;

            try
            {
                if ((this.m_ListDefinitionForPosNoGeneration == null) || (this.m_ListDefinitionForPosNoGeneration.View == null))
                {
                    result = new List<int>(0);
                    goto Egress;
                }

                // A list that is not groupable falls through to an empty result with a null view.
                if (this.m_ListDefinitionForPosNoGeneration.IsGroupable == true)
                {
                    FlexListDefinition   temp = this.m_ListDefinitionForPosNoGeneration.CreateCopy();

                    List<int>            indizes     = new List<int>();
                    for (int n = 0;  n < temp.View.Columns.Count;  ++n)
                    {
                        indizes.Add(n);
                    }

                    // Remove pos.no...
                    temp.View.Columns.RemoveAt(0);
                    // Removing the same position from both keeps indizes parallel to the copied
                    // columns. Column 0 is removed by position, not through PosNoColumnIndex.
                    indizes.RemoveAt(0);

                    for (int n = 0;  n < temp.View.Columns.Count;  /* Don't increment as we modify the list! */)
                    {
                        FlexListColumnProperties    colProps = temp.View.Columns[n] as FlexListColumnProperties;
                        if (colProps == null)
                        {
                            ++n;
                        }
                        else if ((string.IsNullOrEmpty(colProps.SubentryFunction) == true) ||
                                 (colProps.SubentryFunction == "group") ||
                                 (colProps.SubentryFunction == "list"))
                        {
                            ++n;
                        }
                        else
                        {
                            // n is not advanced here, because the following column slides into
                            // position n.
                            temp.View.Columns.RemoveAt(n);
                            indizes.RemoveAt(n);
                        }
                    }

                    flexListView = temp.View;
                    result       = indizes;

                    goto Egress;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider2.ShowSortingDialog: " + exc.Message);
            }

            // Reached for a non-groupable list or after an exception; flexListView is then still
            // null.
            result = new List<int>(0);


            Egress:
            return result;
        }


        /// <summary>
        /// Returns the list stored at sort level 0, not a copy, so changes to it take effect on the
        /// definition. A missing list or level gives null.
        /// </summary>
        public FlexListSortCriteriaList GetSortCriteria()
        {
            if (this.m_ListDefinitionForPosNoGeneration == null)
            {
                goto FailSafe;
            }

            try
            {
                FlexListSortCriteriaList     result  = this.m_ListDefinitionForPosNoGeneration.View.Sorting.Levels[0];
                return result;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.GetSortCriteria: " + exc.Message);
                goto FailSafe;
            }

            FailSafe: ;
            return null;
        }


        /// <summary>
        /// Replaces all sort levels with this single level 0; a null argument or a missing list
        /// changes nothing.
        /// </summary>
        public void     SetSortCriteria(FlexListSortCriteriaList flexListSortCriteriaList)
        {
            if (flexListSortCriteriaList == null)
            {
                goto FailSafe;
            }

            if (this.m_ListDefinitionForPosNoGeneration == null)
            {
                goto FailSafe;
            }

            this.m_ListDefinitionForPosNoGeneration.View.Sorting.Levels.Clear();
            this.m_ListDefinitionForPosNoGeneration.View.Sorting.Levels.Add(0, flexListSortCriteriaList);

            FailSafe: ;
        }


        /// <summary>
        /// Gathers the property names of the objects reachable from rootObject, drops those
        /// starting with "~DKI", then drops the headings already used as criteria and the attribute
        /// name. List.Remove drops only the first match, so a name reported twice keeps one copy. A
        /// null root gives an empty array; an exception gives null.
        /// </summary>
        public string[]     DeterminePossibleProductCriteriaNames(IFlexListObject rootObject)
        {
            string[]     result;

            try
            {
                List<string>     values  = new List<string>();

                if (rootObject != null)
                {
                    IFlexListClassProvider  collector  = new FlexListPropertiesCollector(this.m_ListDefinitionForPosNoGeneration.ObjectSelections, rootObject);

                    FlexListPropertyProvider   provider   = new FlexListPropertyProvider(collector);
                    foreach (string propName in provider.GetPropertyNames())
                    {
                        if (propName.StartsWith("~DKI") == false)
                        {
                            values.Add(propName);
                        }
                    }
                }

                foreach (int n in this.ProductCriteriaColumnIndices)
                {
                    string   criteria   = this.m_ListDefinitionForPosNoGeneration.View.GetColumnHeading(n);
                    if (values.Contains(criteria) == true)
                    {
                        values.Remove(criteria);
                    }
                }

                if (values.Contains(this.PosNoAttributeName) == true)
                {
                    values.Remove(this.PosNoAttributeName);
                }

                result = values.ToArray();
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.DeterminePossibleProductCriteria: " + exc.Message);
                goto FailSafe;
            }

            return result;

            FailSafe: ;
            return null;
        }


        /// <summary>
        /// Compares a freshly built provider with this one, passing true so that the cache
        /// comparison runs in its reduced mode. An exception counts as not default.
        /// </summary>
        public bool     HasDefaultSettings()
        {
            bool   result;
            try
            {
                StaticPosNoProvider   defaultProv = new StaticPosNoProvider(this.DefaultPosNoAttributeName);
                result = defaultProv.IsEqualTo(this, true);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.HasDefaultSettings: " + exc.Message);
                goto FailSafe;
            }

            return result;

            FailSafe: ;
            return false;
        }


        /// <summary>
        /// Offers thirteen fixed names plus the display names found under rootObject, minus the
        /// attribute name. With a translator, every name whose translation matches another's is
        /// removed, then the current criterion columns are added if not already present, and the
        /// list is sorted by translation. Example: if B and C translate alike among A, B and C,
        /// only A remains. Failure gives null.
        /// </summary>
        public ProductCriterion[]   DeterminePossibleProductCriteria(IFlexListObject rootObject, ValdeVan.Common.IContentTranslator translator)
        {
            ProductCriterion[]   result;

            try
            {
                List<ProductCriterion>   values  = new List<ProductCriterion>();

                List<string> propNames = new List<string>
                                         {
                                             "~DKIPartNumber",
                                             "~DKISupplier",
                                             "~DKIDescription",
                                             "~DKICustomPartNumber",
                                             "~DKIProductName",
                                             "~DKIType",
                                             "~DKIPackagingUnit",
                                             "~DKIArticleDesignation",
                                             "~DKIOther",
                                             "~DKIUnit",
                                             "~DKIxStroke",
                                             "~DKIIdentCode1",
                                             "~DKIIdentCode2"
                                         };

                if (rootObject != null)
                {
                    IFlexListClassProvider      collector  = new FlexListPropertiesCollector(this.m_ListDefinitionForPosNoGeneration.ObjectSelections, rootObject);

                    FlexListPropertyProvider       provider   = new FlexListPropertyProvider(collector);
                    foreach (FlexListProperty prop in provider.GetProperties())
                    {
                        if (propNames.Contains(prop.DisplayName) == false)
                        {
                            propNames.Add(prop.DisplayName);
                        }
                    }
                }

                if (propNames.Contains(this.PosNoAttributeName) == true)
                {
                    propNames.Remove(this.PosNoAttributeName);
                }

                if (translator != null)
                {
                    // Remove duplicate properties
                    HashSet<int> removeSet = new HashSet<int>();
                    List<string> translatedPropNames = new List<string>(propNames.Count);

                    // Every translation is appended, duplicates included, so translatedPropNames
                    // stays index-aligned with propNames; a third name with the same translation
                    // pairs with the first occurrence, and all of them end up in removeSet.
                    for (int i = 0; i < propNames.Count; i++)
                    {
                        string translatedStr = translator.Translate(propNames[i]);
                        int idx;

                        if ((idx = translatedPropNames.IndexOf(translatedStr)) >= 0)
                        {
                            removeSet.Add(idx);
                            removeSet.Add(i);
                        }

                        translatedPropNames.Add(translatedStr);
                    }

                    if (removeSet.Count > 0)
                    {
                        List<int> removeIndices = new List<int>(removeSet);
                        removeIndices.Sort();

                        // Removing in descending order keeps the lower indices still to be removed
                        // valid.
                        for (int i = removeIndices.Count - 1; i >= 0; i--)
                        {
                            propNames.RemoveAt(removeIndices[i]);
                        }
                    }
                }

                foreach (string propName in propNames)
                {
                    values.Add(new ProductCriterion() { FieldName = propName });
                }

                // Added after the duplicate removal, with their full settings, so a configured
                // criterion stays selectable even if its name was removed above.
                foreach (int n in this.ProductCriteriaColumnIndices)
                {
                    ProductCriterion     criterion   = this.GetProductCriterion(n);
                    if (this.ContainsCriterion(values, criterion) == false)
                    {
                        values.Add(criterion);
                    }
                }

                // Sort values after translation
                if (translator != null)
                {
                    // string.CompareTo puts null after any string, and the branch below puts a
                    // null translation first, so entries without a translation sort to the front.
                    values.Sort(delegate(ProductCriterion p1, ProductCriterion p2) {
                        string v1 = translator.Translate(p1.FieldName);
                        string v2 = translator.Translate(p2.FieldName);

                        if (v1 != null)
                            return v1.CompareTo(v2);
                        if (v2 != null)
                            return -1;
                        return 0;
                    });
                }

                result = values.ToArray();
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.DeterminePossibleProductCriteria: " + exc.Message);
                goto FailSafe;
            }

            return result;

            FailSafe: ;
            return null;
        }


        /// <summary>
        /// Deferred: the criterion index array is read when enumeration starts, and each criterion
        /// is built from the list as it is reached.
        /// </summary>
        public IEnumerable<ProductCriterion>    ProductCriteria
        {
            get
            {
                foreach (int n in this.ProductCriteriaColumnIndices)
                {
                    ProductCriterion     criterion   = this.GetProductCriterion(n);
                    yield return criterion;
                }
            }
        }


        /// <summary>
        /// Builds a new ProductCriterion from the heading, content, Tag and width of the column; a
        /// non-criterion index or an exception gives null.
        /// </summary>
        public ProductCriterion     GetProductCriterion(int column)
        {
            ProductCriterion     result;

            try
            {
                if (this.IsProductCriterionColumn(column) == false)
                {
                    result = null;
                    goto FailSafe;
                }

                ProductCriterion     criterion   = new ProductCriterion()
                                                   {
                                                       FieldName     = this.m_ListDefinitionForPosNoGeneration.View.GetColumnHeading(column),
                                                       ColumnHeader     = this.m_ListDefinitionForPosNoGeneration.View.GetColumnContent(column),
                                                       IsRequired  = this.IsRequiredProductCriterion(column),

                                                       ColumnWidth = this.m_ListDefinitionForPosNoGeneration.View.Columns[column].Width,
                                                   };

                result = criterion;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.GetProductCriterion: " + exc.Message);
                result = null;
                goto FailSafe;
            }

            FailSafe: ;
            return result;
        }


        /// <summary>
        /// Delegates with the criterion's four values, so the appended column has that criterion's
        /// heading, content, flag and width.
        /// </summary>
        internal int    AppendProductCriterion(ProductCriterion criterion)
        {
            int      result      = this.AppendProductCriterion(criterion.FieldName, criterion.ColumnHeader, criterion.IsRequired, criterion.ColumnWidth);
            return result;
        }


        /// <summary>
        /// Inserts directly after the last criterion column, not at the end of the list. With the
        /// default layout the new column goes to 7 and the quantity column shifts to 8. With no
        /// criterion columns the index lookup throws, and the result is -1.
        /// </summary>
        public int      AppendProductCriterion(string heading, string content, bool mandatory, double width)
        {
            int      result;

            try
            {
                int     index    = this.ProductCriteriaColumnIndices[this.ProductCriteriaColumnIndices.Length - 1] + 1;

                this.InsertProductCriterion(index, heading, content, mandatory, width);
                result = index;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.AppendProductCriteria: " + exc.Message);
                goto FailSafe;
            }

            return result;

            FailSafe: ;
            return -1;
        }


        /// <summary>
        /// Accepts any valid index or exactly Columns.Count; any other index does nothing. The new
        /// column always has the "group" function, so it counts as a criterion, and the cache gets
        /// a matching column filled from preserved contents when available. Exceptions are only
        /// traced.
        /// </summary>
        public void     InsertProductCriterion(int index, string heading, string content, bool mandatory, double width)
        {
            try
            {
                // REMARK: It is permitted to insert at column.Count by design!
                if ((this.m_ListDefinitionForPosNoGeneration.View.Columns.IsValidColumn(index) == true)  ||
                    (index == this.m_ListDefinitionForPosNoGeneration.View.Columns.Count))
                {
                    // Insert is called with null for its last two arguments; heading, function,
                    // Tag and width are set afterwards.
                    FlexListColumnProperties     colProps    = (FlexListColumnProperties) this.m_ListDefinitionForPosNoGeneration.View.Columns.Insert(index, null, null);
                    colProps.Heading            = heading;
                    colProps.SubentryFunction     = "group";
                    colProps.Tag                = mandatory;
                    colProps.Width              = width;

                    this.m_ListDefinitionForPosNoGeneration.View.SetColumnContent(index, content);

                    List<string>     oldColValues    = null;
                    // The key is taken after the content was set, so it equals the key
                    // RemoveProductCriterion stored only if heading and content both match the
                    // removed column.
                    string           key             = this.GetColumnKey(index);
                    if ((this.m_PreservedCriteriaColumnContentsCache != null) &&
                        (this.m_PreservedCriteriaColumnContentsCache.ContainsKey(key) == true))
                    {
                        oldColValues = this.m_PreservedCriteriaColumnContentsCache[key];
                    }

                    this.Cache.InsertColumnAt(index, oldColValues);   // INFO: If old values exist use them as "last known" content to preserved e.g. user defined setting!
                    // Inserting shifts every later column, so all four cached indices are
                    // recomputed from the list.
                    this.Cache.m_PosNoIndex = this.PosNoColumnIndex;
                    this.Cache.m_UserDefIndex = this.UserDefinedColumnIndex;
                    this.Cache.m_MandatoryCriteriaIndexes = this.RequiredCriteriaColumnIndices;
                    this.Cache.m_OptionalCriteriaIndexes = this.OptionalCriteriaColumnIndices;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.InsertProductCriteria: " + exc.Message);
            }

            return;
        }


        /// <summary>
        /// Refuses a non-criterion column and the last remaining criterion. It removes the column
        /// from list and cache, forces the sole survivor to required, refreshes the cache indices
        /// and keeps the removed cache contents for a later re-insert. Example: removing column 2
        /// of the default layout leaves criteria 2 to 5, with only the supplier at 2 required.
        /// </summary>
        public bool     RemoveProductCriterion(int index)
        {
            bool     result;

            try
            {
                if (this.IsProductCriterionColumn(index) == false)
                {
                    result = false;
                    goto Egress;
                }
                else if (this.ProductCriteriaColumnIndices.Length == 1)
                {
                    result = false;
                    goto Egress;
                }

                // The key must be read before the column is removed, because heading and content
                // are gone afterwards.
                string   key                    = this.GetColumnKey(index);

                this.m_ListDefinitionForPosNoGeneration.View.Columns.RemoveAt(index);       // <-- This also removes the cells
                List<string> lastContentValues  = new List<string>();
                // Fills lastContentValues with the cache contents of the removed column; these are
                // what the preserved dictionary keeps.
                this.Cache.RemoveColumnAt(index, lastContentValues);

                // Reads the indices again after the removal, so a single remaining criterion is
                // made required at its shifted position.
                if (this.ProductCriteriaColumnIndices.Length == 1)
                {
                    // Only one criterion is left over, so it has to be a required one
                    int     newCount    = this.ProductCriteriaColumnIndices[0];
                    this.SetProductCriterionRequired(newCount, true);
                }

                this.Cache.m_PosNoIndex = this.PosNoColumnIndex;
                this.Cache.m_UserDefIndex = this.UserDefinedColumnIndex;
                this.Cache.m_MandatoryCriteriaIndexes = this.RequiredCriteriaColumnIndices;
                this.Cache.m_OptionalCriteriaIndexes = this.OptionalCriteriaColumnIndices;

                if (string.IsNullOrEmpty(key) == false)
                {
                    // Remember values as they may be re-added...
                    if (this.m_PreservedCriteriaColumnContentsCache == null)
                    {
                        this.m_PreservedCriteriaColumnContentsCache = new Dictionary<string, List<string>>();
                    }

                    // Overwrites any earlier contents stored under the same key. An empty key is
                    // not stored.
                    this.m_PreservedCriteriaColumnContentsCache[key] = lastContentValues;
                }

                result = true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.RemoveProductCriteria: " + exc.Message);
                goto FailSafe;
            }

            Egress:
            return result;

            FailSafe: ;
            return false;
        }


        public void     ModifyProductCriterion(int index, ProductCriterion criterion)
        {
            this.ModifyProductCriterion(index, criterion.FieldName, criterion.ColumnHeader, criterion.IsRequired, criterion.ColumnWidth);
        }


        /// <summary>
        /// Empty heading or content changes nothing. Normally the column is removed and re-inserted
        /// at the same index; its old cache contents come back only when heading and content are
        /// unchanged, because the insert looks them up under the new key. The sole criterion cannot
        /// be removed, so it is edited in place instead.
        /// </summary>
        public void ModifyProductCriterion(int index, string heading, string content, bool required, double width)
        {
            if (string.IsNullOrEmpty(heading))
            {
                return;        // WON'T WORK WITH EMPTY HEADINGS W/ DEFAULT COLUMN CONTENT!
            }

            if (string.IsNullOrEmpty(content) == true)
            {
                goto NothingChanged;        // Do nothing as there's no update possible if there's no content defined...
            }

            if (this.RemoveProductCriterion(index) == true)
            {
                // Remove old and insert new (take advanatage of cache transfer methods)
                this.InsertProductCriterion(index, heading, content, required, width);
            }
            else
            {
                // Or simply modify
                if ((this.IsProductCriterionColumn(index) == true) &&
                    (this.ProductCriteriaColumnIndices.Length      == 1))
                {
                    // In-place edit of the sole criterion changes heading, width and content only;
                    // its required flag and its cache contents stay as they are.
                    FlexListColumnProperties     colProps    = (FlexListColumnProperties) this.m_ListDefinitionForPosNoGeneration.View.Columns[index];
                    colProps.Heading            = heading;
                    colProps.Width              = width;

                    this.m_ListDefinitionForPosNoGeneration.View.SetColumnContent(index, content);
                }
            }

            NothingChanged: ;
        }


        /// <summary>
        /// Both indices must be criterion columns, otherwise nothing happens. Exceptions are only
        /// traced.
        /// </summary>
        public void     ExchangeProductCriteria(int index1, int index2)
        {
            try
            {
                if (this.IsProductCriterionColumn(index1) == false)
                {
                    return;
                }
                if (this.IsProductCriterionColumn(index2) == false)
                {
                    return;
                }

                this.m_ListDefinitionForPosNoGeneration.View.ExchangeColumns(index1, index2);
                this.Cache.ExchangeColumns(index1, index2);
                // The position number and helper columns are not criteria and do not move, so only
                // the required and optional arrays are refreshed; swapping a required with an
                // optional column changes which indices each array holds.
                this.Cache.m_MandatoryCriteriaIndexes = this.RequiredCriteriaColumnIndices;
                this.Cache.m_OptionalCriteriaIndexes = this.OptionalCriteriaColumnIndices;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.: " + exc.Message);
            }
        }


        /// <summary>
        /// Returns false for a non-criterion column. It also returns false whenever exactly one
        /// required criterion exists and required is false, whichever column the index names. On
        /// success the flag is written to the column Tag and the cache arrays are refreshed.
        /// </summary>
        public bool     SetProductCriterionRequired(int index, bool required)
        {
            bool     result;

            try
            {
                if (this.IsProductCriterionColumn(index) == false)
                {
                    result = false;
                    goto FailSafe;
                }
                else if (this.RequiredCriteriaColumnIndices.Length == 1  &&  required == false)
                {
                    result = false;
                    goto FailSafe;
                }

                FlexListColumnProperties     colProps   = (FlexListColumnProperties) this.m_ListDefinitionForPosNoGeneration.View.Columns[index];
                colProps.Tag                = required;
                this.Cache.m_MandatoryCriteriaIndexes = this.RequiredCriteriaColumnIndices;
                this.Cache.m_OptionalCriteriaIndexes = this.OptionalCriteriaColumnIndices;
                result = true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.SetProductCriteriaRequiredness: " + exc.Message);
                goto FailSafe;
            }

            return result;

            FailSafe: ;
            return false;
        }


        /// <summary>
        /// A non-criterion column, a null Tag or a Tag whose cast to bool throws all count as not
        /// required.
        /// </summary>
        public bool     IsRequiredProductCriterion(int index)
        {
            bool   result;
            try
            {
                if (this.IsProductCriterionColumn(index) == false)
                {
                    result = false;
                    goto FailSafe;
                }

                // Tag holds the boxed flag written by AddProductCriterion, InsertProductCriterion
                // or SetProductCriterionRequired.
                if (this.m_ListDefinitionForPosNoGeneration.View.Columns[index].Tag != null)
                {
                    result  = (bool) this.m_ListDefinitionForPosNoGeneration.View.Columns[index].Tag;
                    return result;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in StaticPosNoProvider.IsRequiredProductCriterion: " + exc.Message);
            }

            result  = false;

            FailSafe: ;
            return result;
        }
        #endregion
        #endregion


        #region Helper methods
        /// <summary>
        /// Scans the position number column content of every entry, not m_PosNo, and keeps the
        /// largest GetInteger result, starting from 0. Entries whose GetInteger gives 3 and 7 yield
        /// 7, so the next generated index is 8.
        /// </summary>
        int     DetermineBiggestPositionNumber()
        {
            int     biggestNumber   = 0;

            foreach (StaticPosNoCacheEntry entry in this.Cache)
            {
                // Empty content is skipped, so unnumbered entries do not lower or reset the
                // maximum.
                string   number  = entry.GetContent(this.PosNoColumnIndex);
                if (string.IsNullOrEmpty(number) == true)
                {
                    continue;
                }

                int  numberValue    = this.NumberGenerator.GetInteger(number);
                if (numberValue > biggestNumber)
                {
                    biggestNumber = numberValue;
                }
            }

            {
                int  result  = biggestNumber;
                return result;
            }
        }


        /// <summary>
        /// Increments the caller's counter before formatting it, so each call uses a new index,
        /// even when Renumber rejects the numeral.
        /// </summary>
        string      GenerateNextPositionNumber(ref int currentIndex)
        {
            currentIndex = currentIndex + 1;
            string   result  = this.NumberGenerator.GetNumeral(currentIndex);
            return result;
        }


        /// <remarks>This method involves checking List.Columns!</remarks>
        bool        IsProductCriterionColumn(int index)
        {
            // An index outside the columns, the position number column, or a column whose function
            // is not exactly "group" by ordinal comparison is not a criterion. A missing list
            // makes this throw, so callers reach it inside try blocks or after a null check.
            if (this.m_ListDefinitionForPosNoGeneration.View.Columns.IsValidColumn(index) == false)
            {
                return false;
            }
            else if (index == this.PosNoColumnIndex)
            {
                return false;
            }
            else
            {
                string   method  = ((FlexListColumnProperties) this.m_ListDefinitionForPosNoGeneration.View.Columns[index]).SubentryFunction;
                return string.Equals("group", method, StringComparison.Ordinal);
            }
        }


        /// <summary>
        /// Joins heading and content without a separator: heading H with content C gives HC, and a
        /// null content leaves just H.
        /// </summary>
        string      GetColumnKey(int index)
        {
            string   key;

            key  = this.m_ListDefinitionForPosNoGeneration.View.GetColumnHeading(index);
            key += this.m_ListDefinitionForPosNoGeneration.View.GetColumnContent(index);

            return key;
        }


        /// <summary>
        /// A null or empty list contains nothing; otherwise each element is compared with
        /// IsEqualTo(criterion, true).
        /// </summary>
        bool        ContainsCriterion(List<ProductCriterion> list, ProductCriterion criterion)
        {
            if ((list != null)  &&  (list.Count > 0))
            {
                foreach (ProductCriterion criteria in list)
                {
                    if (criteria.IsEqualTo(criterion, true) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Reserves the numbers that Renumber will keep: user-defined numbers when
        /// RenumberUserDefined is false, and every existing number when KeepExistingNumbers is
        /// true. An entry meeting both conditions is added twice, which only raises the attempt
        /// limit in Renumber. Null settings give an empty list.
        /// </summary>
        List<string>    CollectReservedPositionNumbers(RenumberSettings settings)
        {
            List<string>    userNumbers = new List<string>(0);

            if (settings == null)
            {
                return userNumbers;
            }

            foreach (StaticPosNoCacheEntry staticCache in this.Cache)
            {
                if ((staticCache.UserDefined == true) && (settings.RenumberUserDefined == false))
                {
                    // Ignore m_UserDefined values ...
                    if (String.IsNullOrEmpty(staticCache.m_PosNo) == false)
                    {
                        userNumbers.Add(staticCache.m_PosNo);
                    }
                }
                if ((settings.KeepExistingNumbers == true) && (string.IsNullOrEmpty(staticCache.m_PosNo) == false))
                {
                    // If already numbered ignore this and keep it
                    if (String.IsNullOrEmpty(staticCache.m_PosNo) == false)
                    {
                        userNumbers.Add(staticCache.m_PosNo);
                    }
                }
            }

            return userNumbers;
        }
        #endregion
    }
}
