/*
 * Describes a class of list objects by a key name, a display alias and a long description, with an
 * optional factory delegate that makes a placeholder object of that class. Equality depends only
 * on Name, and CreateCopy gives the copy the same delegate instance.
 */
using System;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListObjectClass: IEquatable<FlexListObjectClass>
    {
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Definition eines kurzen aber aussagekräftigen Alias einer Objektklasse.
        /// Wie beispielsweise 'Rohrleitung' oder 'Ventil'. 
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Definition einer Langbeschreibung einer Objektklasse.
        /// Z.B: 'Objektklasse für Rohrleitungen'
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Null unless a caller assigns it; the copy constructor passes the same delegate on to the
        /// copy.
        /// </summary>
        public FlexListObjectClass.CreateDummyObjectDelegate CreateDummyObject;

        public FlexListObjectClass()
            : this("", "", "")
        {
        }

        public FlexListObjectClass(string name, string displayName, string description)
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
        }

        protected FlexListObjectClass(FlexListObjectClass copy)
        {
            Name = copy.Name;
            DisplayName = copy.DisplayName;
            Description = copy.Description;
            CreateDummyObject = copy.CreateDummyObject;
        }

        public FlexListObjectClass CreateCopy()
        {
            FlexListObjectClass copy = new FlexListObjectClass(this);
            return copy;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FlexListObjectClass);
        }

        /// <summary>
        /// Two classes are equal when their Names match ordinally and case-sensitively;
        /// DisplayName, Description and the delegate are ignored. So "Valve" and "valve" differ,
        /// while two entries with the same Name but different aliases are equal.
        /// </summary>
        public bool Equals(FlexListObjectClass other)
        {
            try
            {
                if (other == null)
                {
                    return false;
                }

                if (other == this)
                {
                    return true;
                }

                if (!string.Equals(Name, other.Name))
                {
                    return false;
                }

                return true;
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListObjectClass.Equals: " + e1.Message);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Every instance hashes to 1, which keeps hashing consistent with the Name-only Equals
            // even though Name can change after insertion; hash-based collections place all
            // classes in one bucket.
            int result = 1;

            return result;
        }

        public override string ToString()
        {
            string result = string.Format("Class:'{0}'", Name);
            return result;
        }

        /// <summary>
        /// Takes no arguments, so the assigned method must capture whatever context it needs to
        /// build the object.
        /// </summary>
        public delegate IFlexListObject CreateDummyObjectDelegate();
    }
}
