using System;
using System.Diagnostics;
using System.Xml;

using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
	#region class CellSpacing

	/// <summary>
	/// Contains the spacing to the border of the cell for each of the four sides
	/// </summary>
	public class CellSpacing
	{
        /// <summary>
        /// Attribute names used by Save and Load; each is written as "prefix-name" when a prefix is
        /// given, so one node can hold several spacings.
        /// </summary>
        static class XmlTags
        {
            public static string Left = "left";
            public static string Top = "top";
            public static string Right = "right";
            public static string Bottom = "bottom";
        }

		private double _left = 0.0;
		private double _top = 0.0;
		private double _right = 0.0;
		private double _bottom = 0.0;
		
		public double Left { get { return _left; } set { _left = value; } }
		public double Top { get { return _top; } set { _top = value; } }
		public double Right { get { return _right; } set { _right = value; } }
		public double Bottom { get { return _bottom; } set { _bottom = value; } }
		
		public double All { set { Left = value; Top = value; Right = value; Bottom = value; } }

        /// <summary>
        /// Shared instance with all four sides at zero; callers that change it change it for every
        /// user of Empty.
        /// </summary>
        public static readonly CellSpacing Empty = new CellSpacing();

		public CellSpacing()
		{
		}

		public CellSpacing(double all)
		{
			this.All = all;
		}

		public CellSpacing(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>
		/// Protected so that copies go through CreateCopy; it copies the four sides one by one.
		/// </summary>
		protected CellSpacing(CellSpacing copy)
		{
			Left = copy.Left;
			Top = copy.Top;
			Right = copy.Right;
			Bottom = copy.Bottom;
		}

		public CellSpacing CreateCopy()
		{
			return new CellSpacing(this);
		}

		/// <summary>
		/// Checks whether this CellSpacing's settings are equal to those of another CellSpacing.
		/// </summary>
		/// <param name="other">The other CellSpacing whose settings to compare with those of this CellSpacing.</param>
		/// <returns>True if the internal settings of this CellSpacing are equal to those of the other CellSpacing.</returns>
		public bool IsEqualTo(CellSpacing other)
		{
			// Compares exact double values, so 0.1 + 0.2 and 0.3 count as different spacings.
			try
			{
				if (other == null)
				{
					return false;
				}
				else if (other == this)
				{
					return true;
				}
				else if (Left != other.Left)
				{
					return false;
				}
				else if (Top != other.Top)
				{
					return false;
				}
				else if (Right != other.Right)
				{
					return false;
				}
				else if (Bottom != other.Bottom)
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellSpacing.IsEqualTo: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Save the data of this class to an XmlDocument
		/// </summary>
		/// <param name="xmlNode"></param>
		/// <param name="prefix"></param>
		/// <returns></returns>
		public bool Save(XmlNode xmlNode, string prefix)
		{
			try
			{
				if (xmlNode == null || xmlNode.OwnerDocument == null)
				{
					return false;
				}

				// With prefix "pad" the left side is written as "pad-left"; with a null or empty
				// prefix it is just "left".
				string general = string.Empty;
				if (!string.IsNullOrEmpty(prefix))
				{
					general = prefix + "-";
				}

				// Sides equal to zero are not written, and Load reads a missing attribute back as
				// zero, so the result comes back the same.
				if (Left != 0.0)
				{
					xmlNode.AddAttribute(general + XmlTags.Left, Left);
				}

				if (Top != 0.0)
				{
					xmlNode.AddAttribute(general + XmlTags.Top, Top);
				}

				if (Right != 0.0)
				{
					xmlNode.AddAttribute(general + XmlTags.Right, Right);
				}

				if (Bottom != 0.0)
				{
					xmlNode.AddAttribute(general + XmlTags.Bottom, Bottom);
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellSpacing.Save: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Load the data of this class from an XmlDocument
		/// </summary>
		/// <param name="xmlNode"></param>
		/// <param name="prefix"></param>
		/// <returns></returns>
		public static CellSpacing Load(XmlNode xmlNode, string prefix)
		{
			try
			{
				if (xmlNode == null)
				{
					return null;
				}

				string general = string.Empty;
				if (!string.IsNullOrEmpty(prefix))
				{
					general = prefix + "-";
				}

				double left = xmlNode.GetAttributeAsDouble(general + XmlTags.Left, 0.0);
				double top = xmlNode.GetAttributeAsDouble(general + XmlTags.Top, 0.0);
				double right = xmlNode.GetAttributeAsDouble(general + XmlTags.Right, 0.0);
				double bottom = xmlNode.GetAttributeAsDouble(general + XmlTags.Bottom, 0.0);

				// A spacing with all four sides zero loads as null rather than as a zero instance,
				// so callers have to treat null as "no spacing".
				if (left != 0.0 || top != 0.0 || right != 0.0 || bottom != 0.0)
				{
					return new CellSpacing(left,
					                       top,
					                       right,
					                       bottom);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellSpacing.Load: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Generate a debugging string of this class
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("Left: {0} Top: {1} Right: {2} Bottom: {3}", _left, _top, _right, _bottom);
		}
	}

	#endregion

}
