/*
 * Builds a filter tree from scanner tokens by recursive descent. Parse reads operand-operator
 * chains, and ParseOperand resolves either a 1-based criterion number into an entry of the
 * criteria list or a parenthesised sub-expression by calling Parse again. AND and OR have equal
 * precedence and group left to right, and runs of the same operator are collected into one group.
 * Errors throw ParseException with the offending token's position.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Exception thrown by the scanner or parser
    /// </summary>
    public class ParseException : Exception
    {
        /// <summary>
        /// Position in the expression string a the problem was encountered
        /// </summary>
        public int Position { get; set; }

        public ParseException(int position, string message) : base(message)
        {
            Position = position;
        }
    }

    /// <summary>
    /// Parses the tokens delivered by the scanner class and builds a tree of
    /// IFlexListFilter objects. It internally uses a simple
    /// recursive descent parser.
    /// </summary>
    public class FilterParser
    {
        #region member variables

        private readonly List<FlexListFilterCriterion> m_FilterCriteriaList;
        private readonly IEnumerator<Token> m_Tokens;

        #endregion

        public FilterParser(IEnumerable<Token> tokens, List<FlexListFilterCriterion> filterCriteriaList)
        {
            m_FilterCriteriaList = filterCriteriaList;
            // The enumerator is advanced to the first token straight away, so Current holds the
            // token under examination and each parsing step consumes tokens by calling MoveNext.
            m_Tokens = tokens.GetEnumerator();

            // set iterator to first token of the stream
            m_Tokens.MoveNext();
        }

        public IFlexListFilter Parse()
        {
            // An empty token stream yields no filter at all.
            if (m_Tokens.Current == null)
                return null;

            IFlexListFilter result = ParseOperand();

            // Example: "1 AND 2 OR 3" first builds AND(1, 2), then, since that is not an OR group,
            // wraps it as OR(AND(1, 2), 3); "1 AND 2 AND 3" instead adds 3 to the existing AND
            // group.
            while (true)
            {
                // the current token should be a operator here and not parenthesis or identifier
                OperatorToken operatorToken = m_Tokens.Current as OperatorToken;
                // Any non-operator token ends the chain, which lets a closing parenthesis return
                // control to the ParseOperand call that opened it.
                if (operatorToken == null)
                    break;

                // get the right side operator and move to the next token
                if (!m_Tokens.MoveNext())
                    throw new ParseException(operatorToken.Position, "~MessageMissingExpressionAfterOperator: " + operatorToken.Name);

                IFlexListFilter rightOperand = ParseOperand();

                if (operatorToken is AndToken)
                {
                    if (result is FlexListFilterCriteriaGroupAND)
                    {
                        ((FlexListFilterCriteriaGroupAND)result).Elements.Add(rightOperand);
                    }
                    else
                    {
                        FlexListFilterCriteriaGroupAND andGroup = new();
                        andGroup.Elements.Add(result);
                        andGroup.Elements.Add(rightOperand);
                        result = andGroup;
                    }
                }
                else
                {
                    if (result is FlexListFilterCriteriaGroupOR)
                    {
                        ((FlexListFilterCriteriaGroupOR)result).Elements.Add(rightOperand);
                    }
                    else
                    {
                        FlexListFilterCriteriaGroupOR orGroup = new FlexListFilterCriteriaGroupOR();
                        orGroup.Elements.Add(result);
                        orGroup.Elements.Add(rightOperand);
                        result = orGroup;
                    }
                }
            }

            return result;
        }

        private IFlexListFilter ParseOperand()
        {
            IFlexListFilter result = null;

            NumberToken constant = m_Tokens.Current as NumberToken;
            if (constant != null)
            {
                m_Tokens.MoveNext();
                // Numbers are 1-based, so with three criteria only 1 to 3 are valid, and 0 or 4
                // throw.
                if (constant.Value > 0 && constant.Value <= m_FilterCriteriaList.Count)
                {
                    result = m_FilterCriteriaList[constant.Value - 1];
                }
                else
                {
                    throw new ParseException(constant.Position, "~MessageInvalidId: " + constant.Value.ToString());
                }
            }
            else if (m_Tokens.Current is OpenParenToken)
            {
                m_Tokens.MoveNext();
                // The nested Parse stops at the first token that is not an operator, which must be
                // the matching closing parenthesis.
                IFlexListFilter subFilterCriterion = Parse();

                if (!(m_Tokens.Current is CloseParenToken))
                {
                    // Position 0 is reported when the tokens ran out before a closing parenthesis
                    // appeared.
                    throw new ParseException(m_Tokens.Current != null ? m_Tokens.Current.Position : 0, "~MessageMissingClosingParenthesis");
                }

                m_Tokens.MoveNext();
                result = subFilterCriterion;
            }
            else if (m_Tokens.Current is CloseParenToken)
            {
                throw new ParseException(m_Tokens.Current != null ? m_Tokens.Current.Position : 0, "~MessageUnexpectedClosingParenthesis");
            }
            else if (m_Tokens.Current is OperatorToken unexpectedOperator)
            {
                // An operator where an operand belongs, as with the second keyword of "1 AND OR
                // 2", is reported at that operator.
                throw new ParseException(unexpectedOperator.Position, "~MessageMissingExpressionAfterOperator: " + unexpectedOperator.Name);
            }

            return result;
        }
    }
}
