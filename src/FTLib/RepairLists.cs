/*
 * Holds named sets of repair lists, where each list holds repair items with attributes and values,
 * all as public fields. Clone at each level copies the object and rebuilds its child collection,
 * so editing a copied set's lists, items or attributes leaves the original alone, while other
 * reference fields stay shared. FindList looks up a list in a set by title.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
	public class RepairLists
	{
		public class RepairListSet
		{
			public string Password;
			public bool ReadOnly=false;
			public bool Enabled=true;
			public List<RepairList> Lists=new List<RepairList>();
			public string Name="";

			public RepairListSet Clone()
			{
				RepairListSet copy=(RepairListSet)MemberwiseClone();
				copy.Lists=new List<RepairList>(Lists.Count);
				foreach(RepairList list in Lists)
				{
					copy.Lists.Add(list.Clone());
				}
				return copy;
			}

			/// <summary>
			/// Returns the first list whose Title equals title by ordinal, case-sensitive
			/// comparison, or null if none does; an exception while iterating, such as a null
			/// Lists, also yields null.
			/// </summary>
			public RepairList FindList(string title)
			{
				try
				{
					foreach(RepairList list in Lists)
					{
						if(list.Title==title)
							return list;
					}
				}
				catch
				{
				}
				return null;
			}

			public class RepairList
			{
				public enum RepairMode:int
				{
					None=0,
					Manual=1,
					Automatic=2,
				}

				public const int DefaultTimeout=5;

				public string Title="";
				public string Subtitle="";
				public string Comment="";
				public bool Visible=true;
				public bool Enabled=true;
				public RepairMode Mode=RepairMode.Automatic;
				public Color HighlightColor=Color.Yellow;
				public Color RepairedColor=Color.LightGreen;
				public bool ShowRepaired=false;
				/// <summary>
				/// Clone's MemberwiseClone leaves this dictionary shared between a list and its
				/// copy.
				/// </summary>
				public Dictionary<long,int> repaired_comp_IDs=new Dictionary<long,int>();
				public int ExpirySeconds=-1;
				public int HighlightSeconds=5;
				public List<RepairItem> Items=new List<RepairItem>();

				public RepairList(string title="")
				{
					Title=title;
				}

				/// <summary>
				/// Maps ExpirySeconds to an absolute local-time tick count, recomputed on each
				/// read: a negative value gives -1, zero gives 0, and 30 gives the ticks of now
				/// plus 30 seconds.
				/// </summary>
				public long ExpiryTicks
				{
					get
					{
						if(ExpirySeconds<0)
							return -1L;
						else if(ExpirySeconds>0)
							return DateTime.Now.Add(new TimeSpan(0,0,ExpirySeconds)).Ticks;
						return 0L;
					}
				}

				/// <summary>
				/// Uses the same mapping for HighlightSeconds, so with the default of 5 it returns
				/// the ticks of now plus 5 seconds.
				/// </summary>
				public long HighlightTicks
				{
					get
					{
						if(HighlightSeconds<0)
							return -1L;
						else if(HighlightSeconds>0)
							return DateTime.Now.Add(new TimeSpan(0,0,HighlightSeconds)).Ticks;
						return 0L;
					}
				}

				public RepairList Clone()
				{
					RepairList copy=(RepairList)MemberwiseClone();
					copy.Items=new List<RepairItem>(Items.Count);
					foreach(RepairItem item in Items)
					{
						copy.Items.Add(item.Clone());
					}
					return copy;
				}

				public override string ToString()
				{
					return SharedResources.TransProg(Title);
				}

				public class RepairItem
				{
					public long ID;
					public string Type;
					public string Designation;
					public string Description;
					public string Reference;
					public int Quantity;
					public Dictionary<string,FTKB.FTClass.FTParameter> Attributes;
					public List<RepairValue> Values;

					public RepairItem Clone()
					{
						RepairItem copy=(RepairItem)MemberwiseClone();
						if(Attributes!=null)
						{
							// Attributes are re-keyed by each parameter's name rather than by the
							// original key, so two parameters with the same name throw
							// ArgumentException; Values is not copied and stays shared.
							copy.Attributes=new Dictionary<string,FTKB.FTClass.FTParameter>(Attributes.Count);
							foreach(FTKB.FTClass.FTParameter attribute in Attributes.Values)
							{
								copy.Attributes.Add(attribute.name,attribute.Clone());
							}
						}
						return copy;
					}

					public class RepairValue
					{
						public string ident;
						public string value;
						public string unit;

						public RepairValue(string i,string v,string u)
						{
							ident=i;
							value=v;
							unit=u;
						}
					}
				}
			}
		}
	}
}
