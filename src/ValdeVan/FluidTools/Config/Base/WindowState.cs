using System;
using System.Drawing;

namespace ValdeVan.FluidTools.Config.Base
{
	/// <summary>
	/// Status eines Dokumentfensters
	/// </summary>
	public class WindowState
	{
		// *** CONSTRUCTOR ********************************************************

		/// <summary>
		/// Konstruktor des WindowState-Objektes.
		/// </summary>
		public WindowState()
		{

		}

		/// <summary>
		/// Konstruktor des WindowState-Objektes.
		/// </summary>
		protected WindowState(WindowState copy)
		{
			// The copy is field by field; Point and Size are structs, so the new object shares
			// only the FileName string reference.
			FileName = copy.FileName;
			Location = copy.Location;
			Size = copy.Size;
			FocusPoint = copy.FocusPoint;
			Minimized = copy.Minimized;
			Maximized = copy.Maximized;
			Zoom = copy.Zoom;
			ShowIndex = copy.ShowIndex;
		}

		// *** METHODS ************************************************************

		/// <summary>
		/// Erzeugt eine Kopie des WindowState-Objektes.
		/// </summary>
		/// <returns>Die Kopie des WindowState-Objektes.</returns>
		public WindowState CreateCopy()
		{
			WindowState copy = new WindowState(this);
			return copy;
		}

		/// <summary>
		/// Vergleicht dieses WindowState-Objekt mit einem anderen auf
		/// Gleichheit.
		/// </summary>
		/// <param name="other">Das andere WindowState-Objekt.</param>
		/// <returns>True, wenn alle Member des einen Objektes denen
		/// des anderen gleich sind, ansonsten False.</returns>
		public bool IsEqualTo(WindowState other)
		{
			try
			{
				if (other == null)
					return false;
				// Reference equality short-circuits before comparing fields.
				if (other == this)
					return true;
				// FileName is compared ordinally, so paths differing only in letter case count as
				// different.
				if (!String.Equals(FileName, other.FileName, StringComparison.Ordinal))
					return false;
				if (!Location.Equals(other.Location))
					return false;
				if (!Size.Equals(other.Size))
					return false;
				if (!FocusPoint.Equals(other.FocusPoint))
					return false;
				if (!(Minimized == other.Minimized))
					return false;
				if (!(Maximized == other.Maximized))
					return false;
				if (!(Zoom == other.Zoom))
					return false;
				if (!(ShowIndex == other.ShowIndex))
					return false;
				return true;
			}
			catch (Exception e)
			{
				// Any exception is logged and the method reports the states as unequal.
				System.Diagnostics.Trace.WriteLine("Exception in WindowState.IsEqualTo(WindowState): " + e.Message);
			}
			return false;
		}

		// *** PROPERTIES *********************************************************

		/// <summary>
		/// Der Dateiname des Dokuments.
		/// </summary>
		public String FileName
		{ get; set; }

		/// <summary>
		/// Die Position des Dokumentfensters.
		/// </summary>
		public Point Location
		{ get; set; }

		/// <summary>
		/// Die Groesse des Dokumentfensters.
		/// </summary>
		public Size Size
		{ get; set; }

		/// <summary>
		/// Der Fokuspunkt des Dokumentfensters.
		/// </summary>
		public Point FocusPoint
		{ get; set; }

		/// <summary>
		/// Gibt an, ob das Dokumentfenster minimiert ist.
		/// </summary>
		public bool Minimized
		{ get; set; }

		/// <summary>
		/// Gibt an, ob das Dokumentfenster maximiert ist.
		/// </summary>
		public bool Maximized
		{ get; set; }

		/// <summary>
		/// Der Zoomwert des Dokumentfensters.
		/// </summary>
		public int Zoom
		{ get; set; }

		/// <summary>
		/// Der Anzeigeindex des Dokumentfensters.
		/// </summary>
		public int ShowIndex
		{ get; set; }
	}
}
