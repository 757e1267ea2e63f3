/*
 * Turns a criteria logic string such as "3 AND (1 OR 2)" into a list of tokens in one
 * left-to-right pass, recording each token's zero-based start position. Whitespace is skipped,
 * parentheses become single-character tokens, digit runs become numbers and letter runs become AND
 * or OR keywords. Anything else throws a ParseException carrying the position.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Scanner for logic expressions for filter criteria. Just breaks down the string into
    /// list of tokens.
    /// It skips white spaces.
    /// </summary>
    public class FilterScanner
    {
        private StringReader m_Reader;
        /// <summary>
        /// Count of characters consumed so far; every Read is paired with an increment, so it
        /// matches the reader's offset.
        /// </summary>
        private int m_Position;

        public IEnumerable<Token> Scan(string expression)
        {
            List<Token> tokenList = new List<Token>();

            // Null or empty input yields an empty token list.
            if (string.IsNullOrEmpty(expression))
                return tokenList;

            m_Reader = new StringReader(expression);
            m_Position = 0;
            while (m_Reader.Peek() != -1)
            {
                char value = (char)m_Reader.Peek();
                if (char.IsWhiteSpace(value))
                {
                    m_Reader.Read();
                    ++m_Position;
                    continue;
                }

                // check for single character tokens
                switch (value)
                {
                    case '(':
                        tokenList.Add(new OpenParenToken() { Position = m_Position });
                        m_Reader.Read();
                        ++m_Position;
                        continue;
                    case ')':
                        tokenList.Add(new CloseParenToken() { Position = m_Position });
                        m_Reader.Read();
                        ++m_Position;
                        continue;
                    default:
                        // The helpers consume the whole run, so the loop continues at the first
                        // character after it.
                        if (char.IsDigit(value))
                        {
                            Token numToken = ScanNumber();
                            tokenList.Add(numToken);
                        }
                        else if (char.IsLetter(value))
                        {
                            Token keyword = ScanKeyword();
                            tokenList.Add(keyword);
                        }
                        else
                        {
                            throw new ParseException(m_Position, "~MessageUnknownCharInExpression: " + value.ToString());
                        }
                        break;
                }
            }

            return tokenList;
        }

        /// <summary>
        /// Scans a keyword, we either get AND or OR at the moment
        /// </summary>
        private Token ScanKeyword()
        {
            string keyword = "";

            while (char.IsLetter((char)m_Reader.Peek()))
            {
                keyword += ((char)m_Reader.Read()).ToString();
                ++m_Position;
            }

            // Keywords are case-insensitive: "and", "And" and "AND" all give an AndToken.
            keyword = keyword.ToUpperInvariant();
            switch (keyword)
            {
                case "AND":
                    // m_Position now points past the word, so subtracting its length gives its
                    // start; in "1 and 2" the word starts at 2, m_Position ends at 5, and 5 - 3 =
                    // 2.
                    return new AndToken() { Position = m_Position - 3 };
                case "OR":
                    return new OrToken() { Position = m_Position - 2 };
                default:
                    throw new ParseException(m_Position - keyword.Length, "~MessageUnknownKeywordFound: " + keyword);
            }
        }

        /// <summary>
        /// Scans a number
        /// </summary>
        private Token ScanNumber()
        {
            string numToken = "";

            while (char.IsDigit((char)m_Reader.Peek()))
            {
                numToken += ((char)m_Reader.Read()).ToString();
                ++m_Position;
            }

            // TryParse fails for a run larger than int.MaxValue, such as "9999999999", which then
            // throws with the run's start position.
            if (int.TryParse(numToken, out int num))
                return new NumberToken(num) { Position = m_Position - numToken.Length };

            throw new ParseException(m_Position - numToken.Length, "~MessageCouldNotRecognizeNumber: " + numToken);
        }

    }
}
