// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the STEP
// (ISO 10303-21) reader that turns the DATA section of an IFC file into records of parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Xbim.IO.Step21
{
    /// <summary>A reference to another instance, written "#12".</summary>
    internal sealed class StepReference
    {
        public StepReference(int label)
        {
            Label = label;
        }

        public int Label { get; }
    }

    /// <summary>An enumeration value, written ".ELEMENT." (booleans are ".T." and ".F.").</summary>
    internal sealed class StepEnum
    {
        public StepEnum(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>A typed value, written "IFCLABEL('x')": the type name and its one parameter.</summary>
    internal sealed class StepTypedValue
    {
        public StepTypedValue(string typeName, object value)
        {
            TypeName = typeName;
            Value = value;
        }

        public string TypeName { get; }

        public object Value { get; }
    }

    /// <summary>The "*" of an attribute that a subtype derives.</summary>
    internal sealed class StepDerived
    {
        public static readonly StepDerived Instance = new StepDerived();
    }

    /// <summary>
    /// One instance line "#12=IFCSPACE(...);". Parameters are null ($), string, double, StepEnum,
    /// StepReference, StepTypedValue, StepDerived (*) or a List&lt;object&gt; of these.
    /// </summary>
    internal sealed class StepRecord
    {
        public StepRecord(int label, string typeName, List<object> parameters)
        {
            Label = label;
            TypeName = typeName;
            Parameters = parameters;
        }

        public int Label { get; }

        public string TypeName { get; }

        public List<object> Parameters { get; }

        /// <summary>The parameter at the index, or null ($) when the line has fewer.</summary>
        public object this[int index] => index < Parameters.Count ? Parameters[index] : null;
    }

    /// <summary>
    /// Reads the instance lines of a STEP file. Header entries and anything that is not an instance
    /// line are skipped; comments (/* */) and line breaks may stand between any two tokens.
    /// Complex instances "#1=(A(...)B(...));" are skipped too.
    /// </summary>
    internal sealed class StepReader
    {
        private readonly string _Text;
        private int _Position;

        private StepReader(string text)
        {
            _Text = text;
        }

        public static List<StepRecord> Read(string text)
        {
            var reader = new StepReader(text);
            reader.SkipSpace();
            if (!reader.StartsWith("ISO-10303-21"))
            {
                throw new InvalidDataException("Not a STEP (ISO 10303-21) file.");
            }

            return reader.ReadRecords();
        }

        private List<StepRecord> ReadRecords()
        {
            var records = new List<StepRecord>();
            while (true)
            {
                SkipSpace();
                if (_Position >= _Text.Length) return records;

                if (_Text[_Position] != '#')
                {
                    SkipStatement();
                    continue;
                }

                _Position++;
                int label = ReadLabel();
                SkipSpace();
                Expect('=');
                SkipSpace();
                if (Peek() == '(')
                {
                    SkipStatement();
                    continue;
                }

                string typeName = ReadKeyword();
                SkipSpace();
                List<object> parameters = ReadList();
                SkipSpace();
                Expect(';');
                records.Add(new StepRecord(label, typeName, parameters));
            }
        }

        private object ReadValue()
        {
            SkipSpace();
            char c = Peek();
            switch (c)
            {
                case '$':
                    _Position++;
                    return null;
                case '*':
                    _Position++;
                    return StepDerived.Instance;
                case '\'':
                    return ReadString();
                case '"':
                    return ReadBinary();
                case '#':
                    _Position++;
                    return new StepReference(ReadLabel());
                case '(':
                    return ReadList();
                case '.':
                    return ReadEnum();
            }

            if (char.IsDigit(c) || c == '-' || c == '+')
            {
                return ReadNumber();
            }

            if (char.IsLetter(c))
            {
                string typeName = ReadKeyword();
                SkipSpace();
                List<object> parameters = ReadList();
                return new StepTypedValue(typeName, parameters.Count > 0 ? parameters[0] : null);
            }

            throw Error("Unexpected '" + c + "'");
        }

        private List<object> ReadList()
        {
            Expect('(');
            var values = new List<object>();
            SkipSpace();
            if (Peek() == ')')
            {
                _Position++;
                return values;
            }

            while (true)
            {
                values.Add(ReadValue());
                SkipSpace();
                char c = Peek();
                _Position++;
                if (c == ')') return values;
                if (c != ',') throw Error("Expected ',' or ')'");
            }
        }

        /// <summary>
        /// A quoted string: '' stands for one quote; \X2\hhhh…\X0\ (UTF-16), \X\hh (one byte of
        /// ISO 8859-1), \S\c (c shifted by 128) and \\ are decoded.
        /// </summary>
        private string ReadString()
        {
            Expect('\'');
            var raw = new StringBuilder();
            while (true)
            {
                if (_Position >= _Text.Length) throw Error("Unterminated string");
                char c = _Text[_Position++];
                if (c == '\'')
                {
                    if (Peek() != '\'') break;
                    _Position++;
                }

                raw.Append(c);
            }

            return Decode(raw.ToString());
        }

        private static string Decode(string raw)
        {
            if (raw.IndexOf('\\') < 0) return raw;

            var result = new StringBuilder();
            int i = 0;
            while (i < raw.Length)
            {
                if (Matches(raw, i, "\\X2\\"))
                {
                    int end = raw.IndexOf("\\X0\\", i + 4, StringComparison.Ordinal);
                    if (end < 0) end = raw.Length;
                    for (int h = i + 4; h + 4 <= end; h += 4)
                    {
                        result.Append((char)Convert.ToInt32(raw.Substring(h, 4), 16));
                    }

                    i = Math.Min(raw.Length, end + 4);
                }
                else if (Matches(raw, i, "\\X\\") && i + 5 <= raw.Length)
                {
                    result.Append((char)Convert.ToInt32(raw.Substring(i + 3, 2), 16));
                    i += 5;
                }
                else if (Matches(raw, i, "\\S\\") && i + 4 <= raw.Length)
                {
                    result.Append((char)(raw[i + 3] + 128));
                    i += 4;
                }
                else if (Matches(raw, i, "\\\\"))
                {
                    result.Append('\\');
                    i += 2;
                }
                else
                {
                    result.Append(raw[i++]);
                }
            }

            return result.ToString();
        }

        private static bool Matches(string text, int index, string value)
        {
            return index + value.Length <= text.Length && string.CompareOrdinal(text, index, value, 0, value.Length) == 0;
        }

        private string ReadBinary()
        {
            int end = _Text.IndexOf('"', _Position + 1);
            if (end < 0) throw Error("Unterminated binary");
            string value = _Text.Substring(_Position + 1, end - _Position - 1);
            _Position = end + 1;
            return value;
        }

        private StepEnum ReadEnum()
        {
            int end = _Text.IndexOf('.', _Position + 1);
            if (end < 0) throw Error("Unterminated enumeration");
            string value = _Text.Substring(_Position + 1, end - _Position - 1).Trim();
            _Position = end + 1;
            return new StepEnum(value);
        }

        private double ReadNumber()
        {
            int start = _Position;
            _Position++;
            while (_Position < _Text.Length && (char.IsDigit(_Text[_Position]) || "+-.eE".IndexOf(_Text[_Position]) >= 0))
            {
                _Position++;
            }

            string text = _Text.Substring(start, _Position - start);
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                throw Error("Bad number '" + text + "'");
            }

            return value;
        }

        private int ReadLabel()
        {
            int start = _Position;
            while (_Position < _Text.Length && char.IsDigit(_Text[_Position])) _Position++;
            if (start == _Position) throw Error("Expected an instance number");
            return int.Parse(_Text.Substring(start, _Position - start), CultureInfo.InvariantCulture);
        }

        private string ReadKeyword()
        {
            int start = _Position;
            while (_Position < _Text.Length && (char.IsLetterOrDigit(_Text[_Position]) || _Text[_Position] == '_' || _Text[_Position] == '-'))
            {
                _Position++;
            }

            if (start == _Position) throw Error("Expected a keyword");
            return _Text.Substring(start, _Position - start).ToUpperInvariant();
        }

        /// <summary>Skips to just past the next ';' that is not inside a string or comment.</summary>
        private void SkipStatement()
        {
            while (_Position < _Text.Length)
            {
                char c = _Text[_Position];
                if (c == '\'')
                {
                    ReadString();
                    continue;
                }

                if (c == '/' && StartsWith("/*"))
                {
                    SkipSpace();
                    continue;
                }

                _Position++;
                if (c == ';') return;
            }
        }

        private void SkipSpace()
        {
            while (_Position < _Text.Length)
            {
                if (char.IsWhiteSpace(_Text[_Position]))
                {
                    _Position++;
                }
                else if (StartsWith("/*"))
                {
                    int end = _Text.IndexOf("*/", _Position + 2, StringComparison.Ordinal);
                    _Position = end < 0 ? _Text.Length : end + 2;
                }
                else
                {
                    return;
                }
            }
        }

        private bool StartsWith(string value)
        {
            return Matches(_Text, _Position, value);
        }

        private char Peek()
        {
            if (_Position >= _Text.Length) throw Error("Unexpected end of file");
            return _Text[_Position];
        }

        private void Expect(char c)
        {
            if (Peek() != c) throw Error("Expected '" + c + "'");
            _Position++;
        }

        private InvalidDataException Error(string message)
        {
            int line = 1;
            for (int i = 0; i < _Position && i < _Text.Length; i++)
            {
                if (_Text[i] == '\n') line++;
            }

            return new InvalidDataException(message + " at line " + line + " of the STEP file.");
        }
    }
}
