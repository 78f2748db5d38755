/*
 * Evaluates arithmetic formulas by recursive descent. Sum handles + and -, Product handles * and
 * /, and Factor handles unary minus, parentheses, numbers and lvl, so * and / bind tighter than +
 * and -, and operators of equal rank apply left to right. All parse state sits in three fields
 * that Evaluate resets, so one instance must not run two evaluations at the same time.
 */
using System;
using System.Globalization;

namespace AbilityCalculator
{
    /// <summary>
    /// Evaluates the formulas of the skills' data at a skill level: numbers, lvl, + - * / and
    /// parentheses, e.g. "40 + 15 * (lvl - 1)".
    /// </summary>
    public class AbilityInterpreter
    {
        private string _text;
        private int _pos;
        private float _level;

        /// <summary>
        /// With level 3, "40 + 15 * (lvl - 1)" gives 40 + 15 * 2 = 70. Once the sum is parsed, any
        /// leftover non-space character throws: for "2 3" the parser reads 2, then Peek finds '3'.
        /// </summary>
        public float Evaluate(string formula, int level)
        {
            _text = formula;
            _pos = 0;
            _level = level;
            float value = Sum();
            if (Peek() != '\0')
            {
                throw new FormatException("Unexpected '" + Peek() + "' in formula \"" + formula + "\"");
            }
            return value;
        }

        private float Sum()
        {
            float value = Product();
            // The loop folds from the left: "10 - 3 - 2" is (10 - 3) - 2 = 5.
            for (char op = Peek(); op == '+' || op == '-'; op = Peek())
            {
                _pos++;
                value = op == '+' ? value + Product() : value - Product();
            }
            return value;
        }

        private float Product()
        {
            float value = Factor();
            for (char op = Peek(); op == '*' || op == '/'; op = Peek())
            {
                _pos++;
                // This is float division, so dividing by zero gives infinity or NaN instead of
                // throwing.
                value = op == '*' ? value * Factor() : value / Factor();
            }
            return value;
        }

        private float Factor()
        {
            char c = Peek();
            // The character is consumed up front; when it starts a number or a name, _pos is
            // stepped back below.
            _pos++;
            if (c == '-')
            {
                // Unary minus recurses, so "--2" gives 2 and "-lvl" negates the level.
                return -Factor();
            }
            if (c == '(')
            {
                float value = Sum();
                if (Peek() != ')')
                {
                    throw new FormatException("Missing ')' in formula \"" + _text + "\"");
                }
                _pos++;
                return value;
            }
            // The token is a run of letters, digits and dots that stops at any other character,
            // such as an operator, a parenthesis or a space.
            int start = --_pos;
            while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '.'))
            {
                _pos++;
            }
            string token = _text.Substring(start, _pos - start);
            // Only the exact lowercase word lvl stands for the level; "LVL" is rejected as
            // unknown.
            if (token == "lvl")
            {
                return _level;
            }
            float number;
            // The invariant culture makes '.' the decimal point on any locale. NumberStyles.Float
            // also accepts exponents, so "1e3" reads as 1000, while "2e-1" splits at the '-'.
            if (!float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new FormatException("Unknown \"" + token + "\" in formula \"" + _text + "\"");
            }
            return number;
        }

        /// <summary>
        /// Skips whitespace and returns the next character without consuming it, or '\0' at the end
        /// of the text.
        /// </summary>
        private char Peek()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
            return _pos < _text.Length ? _text[_pos] : '\0';
        }
    }
}
