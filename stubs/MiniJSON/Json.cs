// Stand-in for MiniJSON's Json: a small, real JSON reader. Deserialize turns a JSON text into
// Dictionary<string, object> (objects), List<object> (arrays), string, long (whole numbers that fit),
// double (all other numbers), bool and null. Malformed input (or trailing text) gives null.
// Serialize is not provided: nothing in src calls it.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses a JSON text. Returns null when the text is null or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }

            Parser parser = new Parser(json);
            try
            {
                parser.SkipWhitespace();
                object value = parser.ParseValue();
                parser.SkipWhitespace();
                if (!parser.AtEnd)
                {
                    return null; // trailing text after the value
                }
                return value;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private sealed class FormatException : System.Exception
        {
        }

        private sealed class Parser
        {
            private const int MaxDepth = 512;

            private readonly string m_text;
            private int m_pos;
            private int m_depth;

            public Parser(string text)
            {
                m_text = text;
                m_pos = 0;
            }

            public bool AtEnd
            {
                get { return m_pos >= m_text.Length; }
            }

            public void SkipWhitespace()
            {
                while (m_pos < m_text.Length)
                {
                    char c = m_text[m_pos];
                    if (c == ' ' || c == '\t' || c == '\n' || c == '\r')
                    {
                        m_pos++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            private static void Fail()
            {
                throw new FormatException();
            }

            private char Peek()
            {
                if (m_pos >= m_text.Length)
                {
                    Fail();
                }
                return m_text[m_pos];
            }

            public object ParseValue()
            {
                char c = Peek();
                switch (c)
                {
                    case '{':
                        return ParseObject();
                    case '[':
                        return ParseArray();
                    case '"':
                        return ParseString();
                    case 't':
                        ExpectWord("true");
                        return true;
                    case 'f':
                        ExpectWord("false");
                        return false;
                    case 'n':
                        ExpectWord("null");
                        return null;
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }
                        Fail();
                        return null;
                }
            }

            private void ExpectWord(string word)
            {
                if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0)
                {
                    Fail();
                }
                m_pos += word.Length;
            }

            private void Enter()
            {
                if (++m_depth > MaxDepth)
                {
                    Fail();
                }
            }

            private Dictionary<string, object> ParseObject()
            {
                Enter();
                Dictionary<string, object> result = new Dictionary<string, object>();
                m_pos++; // '{'
                SkipWhitespace();
                if (Peek() == '}')
                {
                    m_pos++;
                    m_depth--;
                    return result;
                }

                while (true)
                {
                    SkipWhitespace();
                    if (Peek() != '"')
                    {
                        Fail();
                    }
                    string key = ParseString();
                    SkipWhitespace();
                    if (Peek() != ':')
                    {
                        Fail();
                    }
                    m_pos++;
                    SkipWhitespace();
                    // A repeated key keeps the last value.
                    result[key] = ParseValue();
                    SkipWhitespace();
                    char c = Peek();
                    m_pos++;
                    if (c == ',')
                    {
                        continue;
                    }
                    if (c == '}')
                    {
                        break;
                    }
                    Fail();
                }
                m_depth--;
                return result;
            }

            private List<object> ParseArray()
            {
                Enter();
                List<object> result = new List<object>();
                m_pos++; // '['
                SkipWhitespace();
                if (Peek() == ']')
                {
                    m_pos++;
                    m_depth--;
                    return result;
                }

                while (true)
                {
                    SkipWhitespace();
                    result.Add(ParseValue());
                    SkipWhitespace();
                    char c = Peek();
                    m_pos++;
                    if (c == ',')
                    {
                        continue;
                    }
                    if (c == ']')
                    {
                        break;
                    }
                    Fail();
                }
                m_depth--;
                return result;
            }

            private string ParseString()
            {
                m_pos++; // opening quote
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    char c = Peek();
                    m_pos++;
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c < ' ')
                    {
                        Fail(); // raw control characters are not allowed inside strings
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }

                    char e = Peek();
                    m_pos++;
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            if (m_pos + 4 > m_text.Length)
                            {
                                Fail();
                            }
                            int code;
                            if (!int.TryParse(m_text.Substring(m_pos, 4), NumberStyles.AllowHexSpecifier,
                                    CultureInfo.InvariantCulture, out code))
                            {
                                Fail();
                            }
                            sb.Append((char)code); // surrogate pairs come out as their two halves
                            m_pos += 4;
                            break;
                        default:
                            Fail();
                            break;
                    }
                }
            }

            private object ParseNumber()
            {
                int start = m_pos;
                bool isWhole = true;

                if (m_text[m_pos] == '-')
                {
                    m_pos++;
                }
                if (!ReadDigits())
                {
                    Fail();
                }
                // JSON forbids leading zeros such as 012.
                int intStart = m_text[start] == '-' ? start + 1 : start;
                if (m_text[intStart] == '0' && m_pos - intStart > 1)
                {
                    Fail();
                }
                if (m_pos < m_text.Length && m_text[m_pos] == '.')
                {
                    isWhole = false;
                    m_pos++;
                    if (!ReadDigits())
                    {
                        Fail();
                    }
                }
                if (m_pos < m_text.Length && (m_text[m_pos] == 'e' || m_text[m_pos] == 'E'))
                {
                    isWhole = false;
                    m_pos++;
                    if (m_pos < m_text.Length && (m_text[m_pos] == '+' || m_text[m_pos] == '-'))
                    {
                        m_pos++;
                    }
                    if (!ReadDigits())
                    {
                        Fail();
                    }
                }

                string number = m_text.Substring(start, m_pos - start);
                if (isWhole)
                {
                    long asLong;
                    if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out asLong))
                    {
                        return asLong;
                    }
                    // Too large for a long: falls through to double.
                }

                double asDouble;
                if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out asDouble))
                {
                    Fail();
                }
                return asDouble;
            }

            private bool ReadDigits()
            {
                int start = m_pos;
                while (m_pos < m_text.Length && m_text[m_pos] >= '0' && m_text[m_pos] <= '9')
                {
                    m_pos++;
                }
                return m_pos > start;
            }
        }
    }
}
