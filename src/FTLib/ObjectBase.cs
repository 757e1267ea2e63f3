using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Data.SqlClient;

namespace FTLib
{
	public class ObjectBase
	{
		/// <summary>
		/// Reader of the files named by "#include" lines in Load.
		/// </summary>
		private IncludeFileReader In = new IncludeFileReader();

		/// <summary>
		/// Reads a text file line by line in the encoding Load uses for the main file. A file that
		/// does not exist reads as empty.
		/// </summary>
		private class IncludeFileReader
		{
			private StreamReader reader = null;

			public void Open(string path)
			{
				Close();
				if (File.Exists(path))
					reader = new StreamReader(path, Encoding.Default);
			}

			/// <summary>
			/// True while there are lines left to read.
			/// </summary>
			public bool _f3dca_
			{
				get { return reader != null && !reader.EndOfStream; }
			}

			public string ReadLine()
			{
				return reader.ReadLine();
			}

			public void Close()
			{
				if (reader != null)
				{
					reader.Dispose();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Sucht ein Objekt anhand seines Namen.
		/// </summary>
		/// <param name="objectName">Suchname</param>
		/// <returns>Gefundenes Objekt oder null.</returns>
		public ObjectBase.Object_Class FindObject(string objectName) {
			#region Suche_nach_Originalname
			// An exact name match takes priority, so an object really named like a component
			// identifier is found before any mapping applies. The first match in creation order
			// wins.
			foreach(ObjectBase.Object_Class fs in Objects) {
				if(fs.name==objectName) {
					return fs;
				}
			}
			#endregion
			//Bauteilkennungen werden auf interne Namen abgebildet
			#region Normierung_der_Namen
			if(objectName=="E_S031") {
				objectName="schalter_schliesser";
			}
			else if(objectName=="E_S001") {
				objectName="rschliesser";
			}
			else if(objectName=="E_S032") {
				objectName="schalter_oeffner";
			}
			else if(objectName=="E_S033") {
				objectName="schalter_wechsler";
			}
			else if(objectName=="E_S012") {
				objectName="oeffner";
			}
			else if(objectName=="E_S013") {
				objectName="wechsler";
			}
			else if(objectName=="E_S011") {
				objectName="schliesser";
			}
			else if(objectName=="E_S002") {
				objectName="roeffner";
			}
			else if(objectName=="E_S003") {
				objectName="rwechsler";
			}
			else if(objectName=="E_B002") {
				objectName="sensor_ind";
			}
			else if(objectName=="E_B003") {
				objectName="sensor_kap";
			}
			else if(objectName=="E_B008") {
				objectName="sensor_opt";
			}
			else if(objectName=="E_B001") {
				objectName="sensor_mag";
			}
			else if(objectName=="E_Y001") {
				objectName="magnet";
			}
			else if(objectName=="E_P010") {
				objectName="magnet5";
			}
			else if(objectName=="E_K001") {
				objectName="magnet2";
			}
			else if(objectName=="E_K007") {
				objectName="magnet4";
			}
			else if(objectName=="E_K008") {
				objectName="magnet3";
			}

			#endregion
			foreach(ObjectBase.Object_Class fs in Objects) {
				if(fs.name==objectName) {
					return fs;
				}
			}
			// Null means neither the given name nor its mapped name exists.
			return null;
		}
		/// <summary>
		/// Legt ein neues Objekt als Kind des Elternknotens an.
		/// </summary>
		/// <param name="newName">Name des neuen Objektes</param>
		/// <param name="father">Elternknoten</param>
		/// <returns>null falls kein Elternknoten angegeben ist.</returns>
		public ObjectBase.Object_Class CreateObject(string newName,ObjectBase.Object_Class father) {
			//Lege neues Objekt an
			if(father!=null) {
				// A new object gets exactly one parent here. The back link in Parents is what
				// FindSlot uses for inherited lookup.
				ObjectBase.Object_Class res=new ObjectBase.Object_Class();
				res.name=newName;
				father.Children.Add(res);
				res.Parents.Add(father);//Rueckverlinkung
				Objects.Add(res);
				return res;
			}
			// Without a parent nothing is created and Objects is left unchanged.
			return null;
		}
		/// <summary>
		/// Ließt eine Old_Arfsdatei ein und erstellt eine entsprechende Objekthierarchie.
		/// </summary>
		/// <param name="path">Dateipfad.</param>
		/// <returns>true/false.</returns>  
		public bool Load(string path) {
			//Dezimaltrenner ist immer "."
			System.Globalization.NumberFormatInfo numberFormat=new System.Globalization.CultureInfo("en-US",false).NumberFormat;//Die Sprache ist immer Englisch
			// Every object created by the file descends from this root, since an OCO entry needs
			// an existing parent.
			old_fs_root.name="ROOT";
			Objects.Add(old_fs_root);
			//Erzeuge Standardobjekte
			CreateObject("rechteck",old_fs_root);
			CreateObject("linie",old_fs_root);
			//
			if(!File.Exists(path))
			{
				return false;
			}
			// Encoding.Default is the system ANSI code page, so the same file can read differently
			// on machines with other regional settings.
			string[] lines=File.ReadAllLines(path,Encoding.Default);
			if(lines==null) {
				return false;
			}
			//Fügt ein include-Statement für ep.kb hinzu
			string[] allLines=new string[lines.GetUpperBound(0)+2];
			lines.CopyTo(allLines,0);
			allLines[lines.GetUpperBound(0)+1]="#include ep.kb";
			string f2Base="F:\\FluidSIM3_5.wrk\\AQ_NEW";
			// When the fixed workspace folder is absent, includes are resolved relative to the
			// current working directory, not the location of the loaded file.
			if(!Directory.Exists(f2Base)) {
				//Relativer Pfad als Ausweichlösung
				f2Base="..\\AQ_NEW";
			}
			// Only "#include" lines of the main file are evaluated. Every other line in it is
			// skipped, so all objects come from included files, processed in file order.
			foreach(string err in allLines) {
				string[] steams=err.Split(new char[]{' ','\t'});
				if(steams[0]=="#include") {
					// The include target is the second whitespace-separated token, resolved only
					// against f2Base and never against the folder of the loaded file.
					string includePath=f2Base+"\\"+steams[1];
					In.Open(includePath);
					while(In._f3dca_) {
						//PRIMÄRE ANALYSE DER DATEISTRUKTUR
						string err1=In.ReadLine();
						// A line is split on both parentheses, so parts[0] is the keyword before
						// "(" and parts[1] is the argument text. Any parentheses inside a value
						// cut it short at that point.
						string[] parts=err1.Split(new char[]{'(',')'});
						if(parts.Length>=2&&parts[0]=="OCO") {
							string[] args=parts[1].Split(new char[]{' '});
							// The parent name sits in square brackets in the second argument. For
							// example, "OCO(ventil [ROOT])" gives args[1]="[ROOT]", which splits
							// into "", "ROOT", "", so index 1 is "ROOT".
							string objectName=args[1].Split(new char[]{'[',']'})[1];
							string newName=args[0];
							// The parent is looked up before the child is created, so an OCO entry
							// only takes effect if its parent was created earlier in reading
							// order. Otherwise father is null and CreateObject registers nothing.
							ObjectBase.Object_Class father=FindObject(objectName);
							CreateObject(newName,father);
						}
						if(parts.Length>=2&&parts[0]=="OSV") {
							string[] tokens=parts[1].Split(new char[]{' '});
							string Slot_Derived=tokens[0];
							string slotName=tokens[1];
							string slotType=tokens[2];
							string value=tokens[3];
							// Tokens after the type are joined again with single spaces, so a
							// value may contain blanks. Tabs and repeated spaces are not kept as
							// they were.
							for(int i=4;i<tokens.Length;i++) {
								value=value+" "+tokens[i];
							}
							ObjectBase.Object_Class target=FindObject(Slot_Derived);
							if(target!=null) {
								switch(slotType) {
									case "INT":
										target.SetSlot(slotName,Int32.Parse(value));
										break;
									case "FLOAT":
										// Floats are parsed with en-US rules so that "." is the
										// decimal separator whatever the machine culture is.
										// Int32.Parse and Boolean.Parse are called without a
										// format, and a malformed value throws out of Load.
										target.SetSlot(slotName,Double.Parse(value,numberFormat));
										break;
									case "STRING":
										target.SetSlot(slotName,value);
										break;
									// SYMBOL values are stored through the string setter, so they
									// end up with type STRING and are readable by GetString.
									case "SYMBOL":
										target.SetSlot(slotName,value);
										break;
									case "BOOLEAN":
										target.SetSlot(slotName,Boolean.Parse(value));
										break;
									case "OBJECT":
										// If no object has that name, FindObject returns null and
										// the slot stores a null reference.
										target.SetSlot(slotName,FindObject(value));
										break;
								}
							}
						}
						if(parts.Length>=2&&parts[0]=="OAV") {
							string[] tokens=parts[1].Split(new char[]{' '});
							if(tokens.Length>=5) {
								string objectName=tokens[0];
								string slotName=tokens[1];
								// In OAV entries the type is the fourth token, and the third token
								// is read past without being used. At least five tokens are
								// required, otherwise the line is skipped.
								string slotType=tokens[3];
								string value=tokens[4];
								for(int i=5;i<tokens.Length;i++) {
									value=value+" "+tokens[i];
								}
								ObjectBase.Object_Class father=FindObject(objectName);
								if(father!=null) {
									// There is no BOOLEAN case here, so boolean OAV entries are
									// ignored. Unknown types are ignored in all three entry kinds.
									switch(slotType) {
										case "INT":
											// Each OAV entry appends to the slot's value list, so
											// repeated entries for one slot accumulate in file
											// order.
											father.AddSlotValue(slotName,Int32.Parse(value));
											break;
										case "FLOAT":
											father.AddSlotValue(slotName,Double.Parse(value,numberFormat));
											break;
										case "STRING":
											father.AddSlotValue(slotName,value);
											break;
										case "SYMBOL":
											father.AddSlotValue(slotName,value);
											break;
										case "OBJECT":
											father.AddSlotValue(slotName,FindObject(value));
											break;
									}
								}
							}
						}
						if(parts.Length>=2&&parts[0]=="OSFV") {
							string[] tokens=parts[1].Split(new char[]{' '});
							// The OSFV layout is object, slot, element, type, value, and the value
							// is everything from the fifth token on.
							string objectName=tokens[0];
							string slotName=tokens[1];
							string elementName=tokens[2];
							string slotType=tokens[3];
							string value=tokens[4];
							for(int i=5;i<tokens.Length;i++) {
								value=value+" "+tokens[i];
							}
							ObjectBase.Object_Class father=FindObject(objectName);
							if(father!=null) {
								switch(slotType) {
									case "INT":
										father.SetSubSlot(slotName,elementName,Int32.Parse(value));
										break;
									case "FLOAT":
										father.SetSubSlot(slotName,elementName,Double.Parse(value,numberFormat));
										break;
									case "STRING":
										father.SetSubSlot(slotName,elementName,value);
										break;
									case "SYMBOL":
										father.SetSubSlot(slotName,elementName,value);
										break;
									case "BOOLEAN":
										father.SetSubSlot(slotName,elementName,Boolean.Parse(value));
										break;
									case "OBJECT":
										father.SetSubSlot(slotName,elementName,FindObject(value));
										break;
								}
							}
						}

					}
				}
				In.Close();
			}
			return true;
		}//ENDE PRIMÄRE ANALYSE DER DATEISTRUKTUR

		public ArrayList Objects=new System.Collections.ArrayList();
		private ObjectBase.Object_Class old_fs_root=new ObjectBase.Object_Class();//Wurzelobjekt

		#region Old_Arfsstruktur

		public class Object_Class
		{//Datenstruktur einer Fluidklasse
			/// <summary>
			/// Objektname.
			/// </summary>
			public string name;
			/// <summary>
			/// Sucht einen Slot anhand seines Names.
			/// </summary>
			/// <param name="slotName">Slotname</param>
			/// <param name="create">Soll der Slot angelegt werden wenn er nicht existiert?</param>
			/// <returns>Gefundener oder angelegter Slot oder null.</returns>
			private Object_Class.Slot_Class FindSlot(string slotName,bool create) {
				// Slot names are compared exactly and case-sensitively, and the first slot with
				// the name wins.
				foreach(ObjectBase.Object_Class.Slot_Class slot in Slot) {
					if(slot.name==slotName) {
						return slot;
					}
				}
				// Creation always happens on this object, never on a parent. Setting a slot that
				// was inherited therefore adds a local copy that hides the parent's value.
				if(create) {
					ObjectBase.Object_Class.Slot_Class res=new Slot_Class();
					res.name=slotName;
					Slot.Add(res);
					return res;
				}
				else if(Parents.Count > 0 ){
					//Nicht gefundene Slots werden beim ersten Elternobjekt gesucht
					return ((ObjectBase.Object_Class)Parents[0]).FindSlot(slotName,false);
				}
				return null;
			}

			/// <summary>
			/// Sucht einen STRING-Slot. Kann nicht EDITIEREN!!!!! da FindSlot verwendet wird.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <returns>Slotcontent or null.</returns>
			public string GetString(string slotName) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,false);
				// A slot of another type gives null rather than a converted value, just as a
				// missing slot does.
				if(slot!=null&&slot.type==ObjectBase.Object_Class.Slot_Class.SlotType.STRING) {
					return slot.StringValue;
				}
				return null;
			}

			/// <summary>
			/// Sucht einen STRING-Slot eines Slots als Listendarstellung. Kann nicht EDITIEREN!!!!! da FindSlot verwendet wird.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="n">Element.</param>
			/// <returns>Slotcontent or null.</returns>
			public string GetString(string slotName,int n) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,false);
				// n is checked against the list, so an out-of-range index gives null instead of
				// throwing.
				if(slot!=null&&slot.type==ObjectBase.Object_Class.Slot_Class.SlotType.STRING&&n>=0&&n<slot.Values.Count) {
					return (string)slot.Values[n];
				}
				return null;
			}

			/// <summary>
			/// Setzt einen STRING-Slot.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class SetSlot(string slotName,string value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				// Setting a slot replaces both its type and its whole value list, which discards
				// values added earlier with AddSlotValue.
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.STRING;
				slot.StringValue=value;
				return slot;
			}

			/// <summary>
			/// Setzt einen INT-Slot.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class SetSlot(string slotName,int value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.INT;
				slot.IntValue=value;
				return slot;
			}
			/// <summary>
			/// Setzt einen BOOL-Slot.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class SetSlot(string slotName,bool value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.BOOLEAN;
				slot.BoolValue=value;
				return slot;
			}
			/// <summary>
			/// Setzt einen FLOAT-Slot.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class SetSlot(string slotName,double value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.FLOAT;
				slot.FloatValue=value;
				return slot;
			}
			/// <summary>
			/// Setzt einen OBJECT-Slot.
			/// </summary>
			/// <param name="slotName">Slotname</param>
			/// <param name="value">Slotcontent</param>
			public Object_Class.Slot_Class SetSlot(string slotName,ObjectBase.Object_Class value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);  //create wahr
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.OBJECT;
				slot.ObjectValue=value;
				return slot;
			}
			/// <summary>
			/// Fügt einen STRING-Slot zu einem STRING-Multi-Array hinzu (High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class AddSlotValue(string slotName,string value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				// The list is not cleared, only the type is overwritten, so the type reflects the
				// value added last.
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.STRING;
				slot.Values.Add(value);
				return slot;
			}
			/// <summary>
			/// Fügt einen INT-Slot zu einem INT-Multi-Array hinzu (High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class AddSlotValue(string slotName,int value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.INT;
				slot.Values.Add(value);
				return slot;
			}
			/// <summary>
			/// Fügt einen FLOAT-Slot zu einem FLOAT-Multi-Array hinzu (High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class AddSlotValue(string slotName,double value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.FLOAT;
				slot.Values.Add(value);
				return slot;
			}
			/// <summary>
			/// Fügt einen OBJECT-Slot zu einem OBJECT-Multi- Array hinzu (High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="value">Slotcontent.</param>
			public Object_Class.Slot_Class AddSlotValue(string slotName,ObjectBase.Object_Class value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				slot.type=ObjectBase.Object_Class.Slot_Class.SlotType.OBJECT;
				slot.Values.Add(value);
				return slot;
			}
			/// <summary>
			/// Sucht einen STRING-Slot.
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="elementName">Arrayelement.</param>
			/// <returns>Slotcontent or null.</returns>
			public string GetString(string slotName,string elementName) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,false);
				if(slot!=null) {
					// Only the slot lookup falls back to parents. Sub-slots are searched only in
					// the slot that was found.
					ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=slot.FindSubSlot(elementName,false);
					if(subSlot!=null&&subSlot.type==ObjectBase.Object_Class.Slot_Class.SlotType.STRING) {
						return subSlot.StringValue;
					}
				}
				return null;
			}

			/// <summary>
			/// Überschreibt einen STRING-Slot (kein Multi-Array, High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="elementName">Arrayelement.</param>
			/// <param name="value">Slotcontent.</param>
			public ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class SetSubSlot(string slotName,string elementName,string value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				// Both the slot and the sub-slot are created on demand, so this never returns
				// null.
				ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=slot.FindSubSlot(elementName,true);
				subSlot.type=ObjectBase.Object_Class.Slot_Class.SlotType.STRING;
				subSlot.StringValue=value;
				return subSlot;
			}

			/// <summary>
			/// Überschreibt einen INT-Slot (kein Multi-Array, High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="elementName">Arrayelement.</param>
			/// <param name="value">Slotcontent.</param>
			public ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class SetSubSlot(string slotName,string elementName,int value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=slot.FindSubSlot(elementName,true);
				subSlot.type=ObjectBase.Object_Class.Slot_Class.SlotType.INT;
				subSlot.IntValue=value;
				return subSlot;
			}
			/// <summary>
			/// Überschreibt einen BOOL-Slot (kein Multi-Array, High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="elementName">Arrayelement.</param>
			/// <param name="value">Slotcontent.</param>
			public ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class SetSubSlot(string slotName,string elementName,bool value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=slot.FindSubSlot(elementName,true);
				subSlot.type=ObjectBase.Object_Class.Slot_Class.SlotType.BOOLEAN;
				subSlot.BoolValue=value;
				return subSlot;
			}
			/// <summary>
			/// Überschreibt einen FLOAT-Slot (kein Multi-Array, High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="elementName">Arrayelement.</param>
			/// <param name="value">Slotcontent.</param>
			public ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class SetSubSlot(string slotName,string elementName,double value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=slot.FindSubSlot(elementName,true);
				subSlot.type=ObjectBase.Object_Class.Slot_Class.SlotType.FLOAT;
				subSlot.FloatValue=value;
				return subSlot;
			}
			/// <summary>
			/// Überschreibt einen OBJECT-Slot (kein Multi-Array, High-Level-Slot).
			/// </summary>
			/// <param name="slotName">Slotname.</param>
			/// <param name="elementName">Arrayelement.</param>
			/// <param name="value">Slotcontent.</param>
			public ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class SetSubSlot(string slotName,string elementName,ObjectBase.Object_Class value) {
				ObjectBase.Object_Class.Slot_Class slot=FindSlot(slotName,true);
				ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=slot.FindSubSlot(elementName,true);
				subSlot.type=ObjectBase.Object_Class.Slot_Class.SlotType.OBJECT;
				subSlot.ObjectValue=value;
				return subSlot;
			}
			/// <summary>
			/// Nothing in this class reads or changes RecursionCount.
			/// </summary>
			public int RecursionCount=0;

			public ArrayList Slot=new System.Collections.ArrayList();
			public ArrayList Parents=new System.Collections.ArrayList();
			public ArrayList Children=new System.Collections.ArrayList();
			/// <summary>
			/// Slot eines Objektes.
			/// </summary>
			public class Slot_Class
			{
				public string name;
				/// <summary>
				/// Slottyp.
				/// </summary>
				public ObjectBase.Object_Class.Slot_Class.SlotType type;
				//Werden überschrieben
				//gehört zu multislots(subslots)
				public ArrayList Values=new System.Collections.ArrayList();
				/// <summary>
				/// Getter/Setter für INT-Werte.
				/// </summary>
				public int IntValue {
					get {
						// This throws when Values is empty or holds a value of another type, so
						// read it only after checking the slot's type.
						int res=(int)Values[0];
						return res;
					}
					set {
						// Clearing before adding keeps exactly one value in the list for a
						// single-valued slot.
						Values.Clear();
						Values.Add(value);
					}
				}
				/// <summary>
				/// Getter/Setter für FLOAT-Werte.
				/// </summary>
				public double FloatValue {
					get {
						double res=(double)Values[0];
						return res;
					}
					set {
						Values.Clear();
						Values.Add(value);
					}
				}
				/// <summary>
				/// Getter/Setter für STRING-Werte.
				/// </summary>
				public string StringValue {
					get {
						string res=(string)Values[0];
						return res;
					}
					set {
						Values.Clear();
						Values.Add(value);
					}
				}
				/// <summary>
				/// Getter/Setter für BOOL-Werte.
				/// </summary>
				public bool BoolValue {
					get {
						bool res=(bool)Values[0];
						return res;
					}
					set {
						Values.Clear();
						Values.Add(value);
					}
				}
				/// <summary>
				/// Getter/Setter für OBJECT-Werte.
				/// </summary>
				public ObjectBase.Object_Class ObjectValue {
					get {
						ObjectBase.Object_Class res=(ObjectBase.Object_Class)Values[0];
						return res;
					}
					set {
						Values.Clear();
						Values.Add(value);
					}
				}
				/// <summary>
				/// Overrides an ToString operator which returns the name of the slot.
				/// </summary>
				/// <returns>Slotname.</returns>
				public override string ToString() {
					string res=name;
					return res;
				}
				/// <summary>
				/// Prüft ob es sich es sich um einen Multiarray oder einen einfachen Slot handelte.
				/// </summary>
				/// <returns>true = Multislot.</returns>
				public bool IsMultiSlot() {
					// This is true whenever any value is stored, and that includes slots written
					// through SetSlot.
					bool res=Values.Count>0;
					return res;
				}
				/// <summary>
				/// Sucht ein LowLevelSlot anhand seines Namens.
				/// </summary>
				/// <param name="elementName">LowLevelSlot-Name.</param>
				/// <param name="create">Soll der LowLevelSlot erzeugt werden falls er nicht existiert.</param>
				/// <returns>Gefundener oder angelegter LowLevelSlot bzw. null.</returns>
				public ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class FindSubSlot(string elementName,bool create) {
					foreach(ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class mslot in SubSlots) {
						if(mslot.name==elementName) {
							return mslot;
						}
					}
					if(create) {
						ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class mslot=new Slot_Slot_Class();
						mslot.name=elementName;
						SubSlots.Add(mslot);
						return mslot;
					}
					return null;
				}

				/// <summary>
				/// Sucht einen STRING-LowLevelSlot. Kann nicht EDITIEREN!!!!! da FindSubSlot verwendet wird.
				/// </summary>
				/// <param name="elementName">Arrayelement.</param>
				/// <returns>LowLevelSlotcontent oder null.</returns>
				public string GetString(string elementName) {
					ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=FindSubSlot(elementName,false);
					if(subSlot!=null&&subSlot.type==ObjectBase.Object_Class.Slot_Class.SlotType.STRING) {
						return subSlot.StringValue;
					}
					return null;
				}

				/// <summary>
				/// Sucht einen BOOL-LowLevelSlot. Kann nicht EDITIEREN!!!!! da FindSubSlot verwendet wird.
				/// </summary>
				/// <param name="elementName">Arrayelement.</param>
				/// <returns>LowLevelSlotcontent oder null.</returns>
				public bool GetBool(string elementName) {
					ObjectBase.Object_Class.Slot_Class.Slot_Slot_Class subSlot=FindSubSlot(elementName,false);
					if(subSlot!=null&&subSlot.type==ObjectBase.Object_Class.Slot_Class.SlotType.BOOLEAN) {
						return subSlot.BoolValue;
					}
					// False is returned for a missing entry, for a wrong type and for a stored
					// false alike.
					return false;
				}

				/// <summary>
				/// Unterslots.
				/// </summary>
				public ArrayList SubSlots=new System.Collections.ArrayList();
				/// <summary>
				/// Unterslot eines Slots.
				/// </summary>
				public class Slot_Slot_Class
				{
					public string name;
					public ObjectBase.Object_Class.Slot_Class.SlotType type;
					//Werden überschrieben
					//gehört zu multislots(subslots)
					public ArrayList Values=new System.Collections.ArrayList();
					/// <summary>
					/// Getter/Setter für INT-Werte.
					/// </summary>
					public int IntValue {
						get {
							// This throws when Values is empty or holds another type, the same as
							// the slot-level getters.
							int res=(int)Values[0];
							return res;
						}
						set {
							Values.Clear();
							Values.Add(value);
						}
					}
					/// <summary>
					/// Getter/Setter für FLOAT-Werte.
					/// </summary>
					public double FloatValue {
						get {
							double res=(double)Values[0];
							return res;
						}
						set {
							Values.Clear();
							Values.Add(value);
						}
					}
					/// <summary>
					/// Getter/Setter für STRING-Werte.
					/// </summary>
					public string StringValue {
						get {
							string res=(string)Values[0];
							return res;
						}
						set {
							Values.Clear();
							Values.Add(value);
						}
					}
					/// <summary>
					/// Getter/Setter für BOOL-Werte.
					/// </summary>
					public bool BoolValue {
						get {
							bool res=(bool)Values[0];
							return res;
						}
						set {
							Values.Clear();
							Values.Add(value);
						}
					}
					/// <summary>
					/// Getter/Setter für OBJECT-Werte.
					/// </summary>
					public ObjectBase.Object_Class ObjectValue {
						get {
							ObjectBase.Object_Class res=(ObjectBase.Object_Class)Values[0];
							return res;
						}
						set {
							Values.Clear();
							Values.Add(value);
						}
					}
				}
				/// <summary>
				/// Of these values, the shown code never assigns NONE or SYMBOL, so a new slot
				/// reports NONE until a setter runs.
				/// </summary>
				public enum SlotType
				{
					NONE,
					INT,
					FLOAT,
					STRING,
					BOOLEAN,
					SYMBOL,
					OBJECT
				}
			}
		}
		#endregion
	}
}
