using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Defines filter for FlexLIst objects
    /// </summary>
    public class Filter : INotifyPropertyChanged
    {
        #region member variables

        /// <summary>
        /// This is set based on m_Logic and m_Criteria (see UpdateEffectiveCriteria). It is used
        /// when MeetsCriteria is called.
        /// If this is null, then the filter list is empty, ie there are no criteria. Without a logic
        /// string, the criteria added to this filter are combined with an AND-conjunction
        /// </summary>
        protected IFlexListFilter m_EffectiveFilterCriteria;

        /// <summary>
        /// Criteria are referred to by 1-based position, e.g. "3 AND (1 OR 2)". Null or empty means
        /// AND across all criteria.
        /// </summary>
        protected string m_Logic;

        /// <summary>
        /// Changing this list in place does not rebuild the effective criteria. Assign the property
        /// or call UpdateEffectiveCriteria afterwards.
        /// </summary>
        protected List<FlexListFilterCriterion> m_Criteria;

        #endregion

        #region properties

        /// <summary>
        /// It allows the user to put together criteria in a logical
        /// statement such as 3 AND (1 OR 2).
        /// When this is set to null, we assume all criteria will be combined with an AND relation
        /// </summary>
        public string Logic
        {
            get
            {
                return m_Logic;
            }
            set
            {
                m_Logic = value;
                UpdateEffectiveCriteria();
            }
        }

        /// <summary>
        /// It holds all filter criteria.
        /// </summary>
        public List<FlexListFilterCriterion> Criteria
        {
            get
            {
                return m_Criteria;
            }
            set
            {
                m_Criteria = value;
                UpdateEffectiveCriteria();
            }
        }

        /// <summary>
        /// Returns true if we have no criteria
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (m_Criteria == null || m_Criteria.Count == 0);
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Fired whenever the effective criteria of this filter are updated.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        /// <summary>
        /// creates the event args we use to communicate property changes to consumers
        /// derived class can override this kind of event args to provide more detailed propertychanged info
        /// to consumers
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            // Raised on every rebuild, even when nothing changed, always with the name "Filter".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Filter"));
        }


        /// <summary>
        /// Fields are set directly so that the tree is built and the event raised only once.
        /// </summary>
        public Filter(string logic, List<FlexListFilterCriterion> criteria)
        {
            m_Criteria = criteria;
            m_Logic = logic;
            UpdateEffectiveCriteria();
        }

        /// <summary>
        /// Criteria are copied before Logic is assigned, because the setter parses Logic against
        /// the list. The tree must then point at the copies, not at the source's objects.
        /// </summary>
        protected Filter(Filter copy)
        {
            // deep copy since Filter is not an immutable object
            m_Criteria = copy.Criteria == null ? null : new();
            foreach (FlexListFilterCriterion criterion in copy.Criteria ?? Enumerable.Empty<FlexListFilterCriterion>())
            {
                m_Criteria.Add((FlexListFilterCriterion)criterion.CreateCopy());
            }

            Logic = copy.Logic;
        }

        /// <summary>
        /// Returns a deep copy of this class
        /// </summary>
        public Filter CreateCopy()
        {
            return new Filter(this);
        }

        /// <summary>
        /// Compares this filter against another filter and returns true if we have the same
        /// logic and criteria.
        /// </summary>
        /// <param name="other"></param>
        public bool IsEqualTo(Filter other)
        {
            try
            {
                if (other == null)
                    return false;

                if (ReferenceEquals(this, other))
                    return true;

                // special case for logic
                if (!string.IsNullOrEmpty(Logic) || !string.IsNullOrEmpty(other.Logic))
                {
                    // Null and empty logic are the same (AND across all criteria); otherwise the
                    // logic texts must match.
                    if (!string.Equals(Logic, other.Logic, StringComparison.Ordinal))
                        return false;
                }

                // check criteria
                if (Criteria.Count != other.Criteria.Count)
                    return false;

                // Criteria are compared by position, since the numbers in Logic refer to
                // positions.
                for (int criterionIndex = 0; criterionIndex < Criteria.Count; criterionIndex++)
                {
                    if (!Criteria[criterionIndex].IsEqualTo(other.Criteria[criterionIndex]))
                        return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given flexListObject matches the criteria of this filter.
        /// A filter without criteria matches every object.
        /// </summary>
        /// <param name="flexListObject"></param>
        public bool MeetsCriteria(IFlexListObject flexListObject)
        {
            try
            {
                // Null with criteria present matches nothing, e.g. when the logic text holds only
                // white space. Null with no criteria matches everything.
                if (m_EffectiveFilterCriteria != null)
                    return m_EffectiveFilterCriteria.MeetsCriteria(flexListObject);

                return IsEmpty;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in Filter.MeetsCriteria: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the tree from Criteria and Logic and raises PropertyChanged. Returns false when
        /// scanning or parsing throws, and then no event is raised.
        /// </summary>
        public bool UpdateEffectiveCriteria()
        {
            try
            {
                if (Criteria == null || m_Criteria.Count == 0)
                {
                    m_EffectiveFilterCriteria = null;
                    OnPropertyChanged();
                    return true;
                }

                // With one criterion Logic is ignored, even if it names other numbers.
                if (Criteria.Count == 1)
                {
                    m_EffectiveFilterCriteria = Criteria[0];
                    OnPropertyChanged();
                    return true;
                }

                // Without logic, all criteria are ANDed in list order.
                if (string.IsNullOrEmpty(m_Logic))
                {
                    FlexListFilterCriteriaGroupAND filterCriteriaGroupAND = new();
                    filterCriteriaGroupAND.Elements.AddRange(Criteria);
                    m_EffectiveFilterCriteria = filterCriteriaGroupAND;
                    OnPropertyChanged();
                    return true;
                }

                // Criteria not named in Logic take no part in the result.
                var lexer = new FilterScanner();
                IEnumerable<Token> tokens = lexer.Scan(Logic);
                var parser = new FilterParser(tokens, Criteria);
                m_EffectiveFilterCriteria = parser.Parse();
                OnPropertyChanged();
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Exception in {nameof(Filter)}.{nameof(UpdateEffectiveCriteria)}: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Changes the Logic to use AND conjunctions between all criteria.
        /// </summary>
        public void UseAndConjunctionForAllCriteria()
        {
            try
            {
                // Below two criteria no operator is needed and Logic is ignored anyway, so it is
                // cleared.
                if (Criteria == null || m_Criteria.Count < 2)
                {
                    Logic = null;
                    return;
                }

                Logic = BuildLogic("AND");
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in Filter.UseAndConjunctionForAllCriteria: " + e.Message);
            }
        }

        /// <summary>
        /// Changes the Logic to use OR conjunctions between all criteria.
        /// </summary>
        public void UseOrDisjunctionForAllCriteria()
        {
            try
            {
                if (Criteria == null || m_Criteria.Count < 2)
                {
                    Logic = null;
                    return;
                }

                Logic = BuildLogic("OR");
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in Filter.UseOrDisjunctionForAllCriteria: " + e.Message);
            }
        }

        /// <summary>
        /// Helper method for the <see cref="UseAndConjunctionForAllCriteria"/> and
        /// <see cref="UseOrDisjunctionForAllCriteria"/> methods that which
        /// concatenates all number of the given operator, so we get for example
        /// "1 OR 2 OR 3"
        /// </summary>
        private string BuildLogic(string operatorName)
        {
            string logic = "";
            // Numbers are 1-based: three criteria with "AND" give "1 AND 2 AND 3".
            for (int criteriaIndex = 0; criteriaIndex < m_Criteria.Count; criteriaIndex++)
            {
                logic += (criteriaIndex + 1).ToString();
                if (criteriaIndex < m_Criteria.Count - 1)
                    logic += " " + operatorName + " ";
            }
            return logic;
        }
    }
}
