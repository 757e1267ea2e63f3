namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Base class for all tokens of the expression we use to combine
    /// filter criteria. We will have an operator (AND and OR), parenthesis as well
    /// as filter criterion identifiers (just integer numbers)
    /// </summary>
    public abstract class Token
    {
        /// <summary>
        /// Zero-based offset of the token's first character in the logic text.
        /// </summary>
        public int Position { get; set; }
    }

    /// <summary>
    /// Base class for operators on filter criteria
    /// These expect two operands each. Operands are either other operators
    /// or filter criteria
    /// </summary>
    internal abstract class OperatorToken : Token
    {
        /// <summary>
        /// Used in parse error messages.
        /// </summary>
        public abstract string Name { get; }
    }

    internal class AndToken : OperatorToken
    {
        public override string Name
        {
            get
            {
                return "AND";
            }
        }
    }

    internal class OrToken : OperatorToken
    {
        public override string Name
        {
            get
            {
                return "OR";
            }
        }
    }

    internal class OpenParenToken : Token { }
    internal class CloseParenToken : Token { }

    /// <summary>
    /// Constants are the index numbers of filter criteria within the list of criteria for a filter
    /// </summary>
    internal class NumberToken : Token
    {
        /// <summary>
        /// 1-based position of a criterion in the filter's criteria list.
        /// </summary>
        public int Value { get; private set; }

        public NumberToken(int value)
        {
            Value = value;
        }
    }
}
