using VariableFormatChar = global::Value.VariableFormatChar;

namespace DalraDor.Value
{
	/// <summary>
	/// Evaluates script expressions on the active variable set (Data): integer literals,
	/// "strings", numbered variables (#N, $N with FeScript's characters), named ints (_NAME_),
	/// "@" for the default value, assignments (= += -= *= /= %=), the operators
	/// || &amp;&amp; == != &lt; &lt;= &gt; &gt;= + - * / % from lowest to highest precedence, unary
	/// - and !, and parentheses. Evaluation stops at the end or at an unmatched ')'.
	/// </summary>
	public class VariableData : SingletonClass<VariableData>
	{
		private static readonly string[][] Operators =
		{
			new[] { "||" },
			new[] { "&&" },
			new[] { "==", "!=" },
			new[] { "<=", ">=", "<", ">" },
			new[] { "+", "-" },
			new[] { "*", "/", "%" },
		};

		public VariableContext Data { get; private set; } = new VariableContext();

		/// <summary>
		/// The value of the last calculation; an empty value when it failed.
		/// </summary>
		public ValueBase ResultValue { get; private set; } = new ValueBase();

		private string error;

		public void Initialize()
		{
			this.Data = new VariableContext();
			this.ResultValue = new ValueBase();
		}

		/// <summary>
		/// result is the value as text, or the error when the calculation fails.
		/// </summary>
		public bool CalcExpression(string expression, out string result)
		{
			bool success = this.CalcExpression(new StringEnumerator(expression));
			result = success ? this.ResultValue.ToString() : this.error;
			return success;
		}

		/// <summary>
		/// Calculates from the current character and leaves the enumerator where the expression
		/// ended: at the end, or at an unmatched ')'.
		/// </summary>
		public bool CalcExpression(StringEnumerator enumerator)
		{
			this.error = null;
			ValueBase value = this.ParseAssign(enumerator, true);
			enumerator.SkipSpace();
			if (enumerator.Current != '\0' && enumerator.Current != ')')
			{
				this.Fail("unexpected '" + enumerator.Current + "'");
			}
			if (this.error != null)
			{
				this.ResultValue = new ValueBase();
				return false;
			}
			this.ResultValue = value;
			return true;
		}

		private struct Target
		{
			public VariableFormatChar.VariableType Type;
			public int Index;
		}

		/// <summary>
		/// Records the first error.
		/// </summary>
		private ValueBase Fail(string message)
		{
			if (this.error == null)
			{
				this.error = message;
			}
			return new ValueBase();
		}

		/// <summary>
		/// exec false parses without reading, writing or checking, for the side of || and
		/// &amp;&amp; that is not evaluated.
		/// </summary>
		private ValueBase ParseAssign(StringEnumerator e, bool exec)
		{
			e.SkipSpace();
			int start = e.Position;
			string before = this.error;
			Target target;
			if (this.ParseTarget(e, out target))
			{
				char op = this.AssignOperator(e);
				if (op != '\0')
				{
					ValueBase right = this.ParseAssign(e, exec);
					if (!exec || this.error != null)
					{
						return right;
					}
					if (op != '=')
					{
						right = this.Apply(op.ToString(), this.Read(target), right);
					}
					return this.error == null ? this.Write(target, right) : right;
				}
			}
			e.Position = start;
			this.error = before;
			return this.ParseBinary(e, 0, exec);
		}

		/// <summary>
		/// Reads an assignment operator and returns its arithmetic character ('=' for a plain
		/// one), or '\0' when none follows.
		/// </summary>
		private char AssignOperator(StringEnumerator e)
		{
			e.SkipSpace();
			if (e.Compare("=="))
			{
				return '\0';
			}
			if (e.Current == '=')
			{
				e.MoveNext();
				return '=';
			}
			foreach (char c in "+-*/%")
			{
				if (e.Compare(c + "="))
				{
					e.MoveNext();
					e.MoveNext();
					return c;
				}
			}
			return '\0';
		}

		private ValueBase ParseBinary(StringEnumerator e, int level, bool exec)
		{
			if (level == Operators.Length)
			{
				return this.ParseUnary(e, exec);
			}
			ValueBase left = this.ParseBinary(e, level + 1, exec);
			string op;
			while (this.error == null && (op = this.NextOperator(e, Operators[level])) != null)
			{
				bool rightExec = exec;
				if (exec && op == "||")
				{
					rightExec = !this.ToBool(left);
				}
				else if (exec && op == "&&")
				{
					rightExec = this.ToBool(left);
				}
				ValueBase right = this.ParseBinary(e, level + 1, rightExec);
				if (exec)
				{
					left = this.Apply(op, left, right);
				}
			}
			return left;
		}

		/// <summary>
		/// Reads one of ops.
		/// </summary>
		private string NextOperator(StringEnumerator e, string[] ops)
		{
			e.SkipSpace();
			foreach (string op in ops)
			{
				if (!e.Compare(op))
				{
					continue;
				}
				for (int n = 0; n < op.Length; n++)
				{
					e.MoveNext();
				}
				return op;
			}
			return null;
		}

		private ValueBase ParseUnary(StringEnumerator e, bool exec)
		{
			e.SkipSpace();
			if (e.Current == '-' || e.Current == '!')
			{
				char op = e.Current;
				e.MoveNext();
				ValueBase value = this.ParseUnary(e, exec);
				if (!exec)
				{
					return value;
				}
				return op == '-' ? new ValueBase(-this.ToInt(value)) : new ValueBase(!this.ToBool(value));
			}
			return this.ParsePrimary(e, exec);
		}

		private ValueBase ParsePrimary(StringEnumerator e, bool exec)
		{
			e.SkipSpace();
			char c = e.Current;
			if (c == '(')
			{
				e.MoveNext();
				ValueBase value = this.ParseAssign(e, exec);
				e.SkipSpace();
				if (e.Current != ')')
				{
					return this.Fail("missing ')'");
				}
				e.MoveNext();
				return value;
			}
			if (c >= '0' && c <= '9')
			{
				int number;
				return this.ParseNumber(e, out number) ? new ValueBase(number) : this.Fail("number too large");
			}
			if (c == '"')
			{
				var text = new System.Text.StringBuilder();
				while (e.MoveNext() && e.Current != '"')
				{
					text.Append(e.Current);
				}
				if (e.Current != '"')
				{
					return this.Fail("missing '\"'");
				}
				e.MoveNext();
				return new ValueBase(text.ToString());
			}
			if (c == '@')
			{
				e.MoveNext();
				if (exec && this.Data.DefaultValue == null)
				{
					return this.Fail("no default value for '@'");
				}
				return exec ? this.Data.DefaultValue : new ValueBase();
			}
			Target target;
			if (this.ParseTarget(e, out target))
			{
				return exec ? this.Read(target) : new ValueBase();
			}
			return this.Fail(c == '\0' ? "missing value" : "unexpected '" + c + "'");
		}

		/// <summary>
		/// Reads the digits at the current character; false when there are none or they overflow.
		/// </summary>
		private bool ParseNumber(StringEnumerator e, out int number)
		{
			var digits = new System.Text.StringBuilder();
			while (e.Current >= '0' && e.Current <= '9')
			{
				digits.Append(e.Current);
				e.MoveNext();
			}
			return int.TryParse(digits.ToString(), out number);
		}

		/// <summary>
		/// Reads a variable: a format character and its number, or a named int (_NAME_).
		/// </summary>
		private bool ParseTarget(StringEnumerator e, out Target target)
		{
			target = new Target();
			foreach (VariableFormatChar formatChar in this.Data.FormatChars)
			{
				if (e.Current == formatChar.Char)
				{
					e.MoveNext();
					target.Type = formatChar.Type;
					if (!this.ParseNumber(e, out target.Index))
					{
						this.Fail("bad variable number after '" + formatChar.Char + "'");
						return false;
					}
					return true;
				}
			}
			if (e.Current != '_')
			{
				return false;
			}
			var name = new System.Text.StringBuilder();
			while (e.Current == '_' || (e.Current >= 'A' && e.Current <= 'Z') || (e.Current >= '0' && e.Current <= '9'))
			{
				name.Append(e.Current);
				e.MoveNext();
			}
			target.Type = VariableFormatChar.VariableType.Int;
			target.Index = this.Data.IntVariable != null ? this.Data.IntVariable.IndexOf(name.ToString()) : -1;
			if (target.Index < 0)
			{
				this.Fail("unknown name " + name);
				return false;
			}
			return true;
		}

		private ValueBase Read(Target target)
		{
			if (target.Type == VariableFormatChar.VariableType.Int)
			{
				Variable<int> ints = this.Data.IntVariable;
				if (ints == null || !ints.Contains(target.Index))
				{
					return this.Fail("no int variable " + target.Index);
				}
				return new ValueBase(ints[target.Index]);
			}
			Variable<string> strings = this.Data.StringVariable;
			if (strings == null || !strings.Contains(target.Index))
			{
				return this.Fail("no string variable " + target.Index);
			}
			return new ValueBase(strings[target.Index]);
		}

		private ValueBase Write(Target target, ValueBase value)
		{
			if (target.Type == VariableFormatChar.VariableType.String)
			{
				Variable<string> strings = this.Data.StringVariable;
				if (strings == null || !strings.Contains(target.Index))
				{
					return this.Fail("no string variable " + target.Index);
				}
				strings[target.Index] = value.ToString();
				return new ValueBase(value.ToString());
			}
			Variable<int> ints = this.Data.IntVariable;
			if (ints == null || !ints.Contains(target.Index))
			{
				return this.Fail("no int variable " + target.Index);
			}
			int number = this.ToInt(value);
			if (this.error != null)
			{
				return new ValueBase();
			}
			ints[target.Index] = number;
			return new ValueBase(number);
		}

		private ValueBase Apply(string op, ValueBase left, ValueBase right)
		{
			if (this.error != null)
			{
				return new ValueBase();
			}
			bool text = left.Type == ValueBase.ValueType.String || right.Type == ValueBase.ValueType.String;
			switch (op)
			{
				case "||":
					return new ValueBase(this.ToBool(left) || this.ToBool(right));
				case "&&":
					return new ValueBase(this.ToBool(left) && this.ToBool(right));
				case "==":
					return new ValueBase(text ? left.ToString() == right.ToString() : this.ToInt(left) == this.ToInt(right));
				case "!=":
					return new ValueBase(text ? left.ToString() != right.ToString() : this.ToInt(left) != this.ToInt(right));
				case "+":
					if (text)
					{
						return new ValueBase(left.ToString() + right.ToString());
					}
					break;
			}
			int a = this.ToInt(left);
			int b = this.ToInt(right);
			if (this.error != null)
			{
				return new ValueBase();
			}
			switch (op)
			{
				case "+":
					return new ValueBase(a + b);
				case "-":
					return new ValueBase(a - b);
				case "*":
					return new ValueBase(a * b);
				case "/":
				case "%":
					if (b == 0)
					{
						return this.Fail("division by zero");
					}
					return new ValueBase(op == "/" ? a / b : a % b);
				case "<":
					return new ValueBase(a < b);
				case "<=":
					return new ValueBase(a <= b);
				case ">":
					return new ValueBase(a > b);
			}
			return new ValueBase(a >= b);
		}

		/// <summary>
		/// Ints and bools (as 1 and 0) are numbers; anything else is an error.
		/// </summary>
		private int ToInt(ValueBase value)
		{
			int number;
			bool flag;
			if (value.GetInt(out number))
			{
				return number;
			}
			if (value.GetBool(out flag))
			{
				return flag ? 1 : 0;
			}
			this.Fail("not a number: " + value);
			return 0;
		}

		private bool ToBool(ValueBase value)
		{
			bool flag;
			return value.GetBool(out flag) ? flag : this.ToInt(value) != 0;
		}
	}
}
