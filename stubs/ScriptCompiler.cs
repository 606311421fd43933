// Stands in for the maker's script engine (Masa.ScriptEngine), part 2: turns our .mss scripts (the
// language is described at the top of ScriptEngine.cs) into compiled expression trees bound to the
// [ScriptMember] members of a target type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Masa.ScriptEngine
{
	/// <summary>
	/// Compiles a script's lines into one delegate for each part, all bound to one target type.
	/// Compile first strips '#' comments outside quotes and gives a local slot to each assigned
	/// name that is not a member or a built-in name, so a local can be read before the line that
	/// first sets it. Header lines then switch the current part, and a repeated header adds to the
	/// same part. Every other line is parsed into an expression tree: a frame condition, an 'if', a
	/// ';' sequence, an assignment or a call, with nested expressions read by recursive descent.
	/// Arithmetic is done in float, comparisons give 1 or 0, and call arguments are converted to
	/// the parameter types. Each part compiles to an action that first casts the environment's
	/// Target to the target type. Members are found through a per-type cache, which is filled under
	/// a lock by walking the base types. A parse error is rethrown as a FormatException that names
	/// the file and the script line.
	/// </summary>
	class CompiledScript
	{
		public Type Target;
		public int LocalCount;
		public Action<SimpleEnvironment> Init;
		public Action<SimpleEnvironment> Update;
		public Dictionary<int, Action<SimpleEnvironment>> States = new Dictionary<int, Action<SimpleEnvironment>>();
		public Dictionary<string, Action<SimpleEnvironment>> Labels = new Dictionary<string, Action<SimpleEnvironment>>();
	}

	public static class ExpressionTreeMaker
	{
		class Member
		{
			public MemberInfo Info;
			public ScriptMemberAttribute Attr;
		}

		static readonly Dictionary<Type, Dictionary<string, Member>> cache = new Dictionary<Type, Dictionary<string, Member>>();

		/// <summary>
		/// Collects the script members of target ahead of the first script load.
		/// </summary>
		public static void MakeTargetInfoCache(Type target)
		{
			GetMembers(target);
		}

		// Scripts may be loaded on two threads at once (game data in the background, the title).
		static Dictionary<string, Member> GetMembers(Type type)
		{
			lock (cache)
			{
				Dictionary<string, Member> d;
				if (cache.TryGetValue(type, out d)) return d;
				d = new Dictionary<string, Member>();
				// The most derived declaration of a name wins.
				for (var t = type; t != null; t = t.BaseType)
				{
					foreach (var m in t.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					{
						var a = m.GetCustomAttribute<ScriptMemberAttribute>(false);
						if (a != null && !d.ContainsKey(a.Name)) d[a.Name] = new Member { Info = m, Attr = a };
					}
				}
				cache[type] = d;
				return d;
			}
		}

		internal static CompiledScript Compile(string file, string[] lines, Type target, string[] table, string[] labels)
		{
			return new Maker(file, target, table).Compile(lines, labels);
		}

		class Maker
		{
			static readonly Regex Header = new Regex(@"^(init|update|state\s+(-?\d+)|label\s+(\w+))\s*:$");
			static readonly Regex Assigned = new Regex(@"(?:^|[;\s])([A-Za-z_]\w*)\s*[-+*/]?=(?!=)");
			static readonly Regex When = new Regex(@"^@(\d*)(\.\.(\d*))?(%(\d+))?$");
			static readonly string[] Builtins = { "if", "state", "frame", "sframe" };
			static readonly string[] Ops = { "+", "-", "*", "/", "%", "<", ">", "<=", ">=", "==", "!=" };
			static readonly FieldInfo TargetField = typeof(SimpleEnvironment).GetField("Target", BindingFlags.Instance | BindingFlags.NonPublic);
			static readonly FieldInfo LocalsField = typeof(SimpleEnvironment).GetField("Locals", BindingFlags.Instance | BindingFlags.NonPublic);

			readonly string file;
			readonly Type type;
			readonly string[] table;
			readonly Dictionary<string, Member> members;
			readonly Dictionary<string, int> locals = new Dictionary<string, int>();
			readonly ParameterExpression env = Expression.Parameter(typeof(SimpleEnvironment), "env");
			readonly ParameterExpression self;

			public Maker(string file, Type type, string[] table)
			{
				this.file = file;
				this.type = type;
				this.table = table;
				members = GetMembers(type);
				self = Expression.Variable(type, "self");
			}

			public CompiledScript Compile(string[] lines, string[] labels)
			{
				var text = lines.Select(StripComment).ToArray();
				// Locals are the names assigned with '=' that are no member.
				foreach (var l in text)
				{
					foreach (Match m in Assigned.Matches(l))
					{
						var n = m.Groups[1].Value;
						if (!members.ContainsKey(n) && Array.IndexOf(Builtins, n) < 0 && !locals.ContainsKey(n)) locals[n] = locals.Count;
					}
				}
				var parts = new Dictionary<string, List<Expression>>();
				var current = "init";
				parts[current] = new List<Expression>();
				for (int i = 0; i < text.Length; i++)
				{
					var l = text[i].Trim();
					if (l.Length == 0) continue;
					var h = Header.Match(l);
					if (h.Success)
					{
						current = h.Groups[2].Success ? "state " + int.Parse(h.Groups[2].Value) : h.Groups[3].Success ? "label " + h.Groups[3].Value : h.Groups[1].Value;
						if (!parts.ContainsKey(current)) parts[current] = new List<Expression>();
						continue;
					}
					try
					{
						parts[current].Add(Line(l));
					}
					catch (Exception e)
					{
						throw new FormatException(file + ":" + (i + 1) + ": " + e.Message, e);
					}
				}
				var s = new CompiledScript { Target = type, LocalCount = locals.Count };
				foreach (var p in parts)
				{
					var a = Lambda(p.Value);
					if (p.Key == "init") s.Init = a;
					else if (p.Key == "update") s.Update = a;
					else if (p.Key.StartsWith("state ")) s.States[int.Parse(p.Key.Substring(6))] = a;
					else s.Labels[p.Key.Substring(6)] = a;
				}
				if (labels != null)
				{
					foreach (var n in labels)
					{
						if (!s.Labels.ContainsKey(n)) s.Labels[n] = e => { };
					}
				}
				return s;
			}

			Action<SimpleEnvironment> Lambda(List<Expression> lines)
			{
				var body = new List<Expression>();
				body.Add(Expression.Assign(self, Expression.Convert(Expression.Field(env, TargetField), type)));
				body.AddRange(lines);
				body.Add(Expression.Empty());
				return Expression.Lambda<Action<SimpleEnvironment>>(Expression.Block(new[] { self }, body), env).Compile();
			}

			Expression Line(string l)
			{
				if (l[0] != '@') return Sequence(l);
				var w = When.Match(SplitFirst(l, out l));
				if (!w.Success) throw new FormatException("bad frame condition");
				Expression sf = Expression.Property(env, "StateFrame");
				var a = C(w.Groups[1].Length > 0 ? int.Parse(w.Groups[1].Value) : 0);
				bool range = w.Groups[2].Success, every = w.Groups[4].Success;
				Expression c = range || every ? Expression.GreaterThanOrEqual(sf, a) : Expression.Equal(sf, a);
				if (w.Groups[3].Length > 0) c = Expression.AndAlso(c, Expression.LessThanOrEqual(sf, C(int.Parse(w.Groups[3].Value))));
				if (every) c = Expression.AndAlso(c, Expression.Equal(Expression.Modulo(Expression.Subtract(sf, a), C(int.Parse(w.Groups[5].Value))), C(0)));
				return Expression.IfThen(c, Sequence(l));
			}

			Expression Sequence(string text)
			{
				text = text.Trim();
				if (text.Length == 0) return Expression.Empty();
				string rest;
				if (SplitFirst(text, out rest) == "if")
				{
					var c = Float(Infix(SplitFirst(rest, out rest)));
					return Expression.IfThen(Expression.NotEqual(c, C(0)), Sequence(rest));
				}
				int i = IndexOfTop(text, ';');
				if (i < 0) return Statement(text);
				return Expression.Block(Statement(text.Substring(0, i)), Sequence(text.Substring(i + 1)));
			}

			Expression Statement(string text)
			{
				string rest, rest2 = "";
				var name = SplitFirst(text.Trim(), out rest);
				var op = SplitFirst(rest, out rest2);
				if (op == "=" || op == "+=" || op == "-=" || op == "*=" || op == "/=")
				{
					var target = LValue(name);
					var v = Group(rest2);
					if (op.Length == 2) v = Arith(op[0], target, v);
					return Expression.Assign(target, To(Float(v), target.Type));
				}
				Member m;
				if (members.TryGetValue(name, out m) && m.Info is MethodInfo) return Call(m, Split(rest));
				if (m != null || name == "state")
				{
					var target = LValue(name);
					return Expression.Assign(target, To(Float(Group(rest)), target.Type));
				}
				throw new FormatException("unknown statement '" + name + "'");
			}

			Expression Self(MemberInfo m)
			{
				var p = m as PropertyInfo;
				var f = m as FieldInfo;
				bool isStatic = p != null ? p.GetAccessors(true)[0].IsStatic : f != null ? f.IsStatic : ((MethodInfo)m).IsStatic;
				return isStatic ? null : self;
			}

			Expression LValue(string name)
			{
				Member m;
				int i;
				if (members.TryGetValue(name, out m))
				{
					var p = m.Info as PropertyInfo;
					if (p != null)
					{
						if (p.GetSetMethod(true) == null) throw new FormatException("'" + name + "' cannot be set");
						return Expression.Property(Self(p), p);
					}
					var f = m.Info as FieldInfo;
					if (f != null) return Expression.Field(Self(f), f);
					throw new FormatException("'" + name + "' is a method");
				}
				if (locals.TryGetValue(name, out i)) return Expression.ArrayAccess(Expression.Field(env, LocalsField), Expression.Constant(i));
				if (name == "state") return Expression.Property(env, "State");
				throw new FormatException("unknown name '" + name + "'");
			}

			Expression Read(string name)
			{
				Member m;
				int i;
				if (members.TryGetValue(name, out m))
				{
					if (m.Info is MethodInfo) return Call(m, new List<string>());
					var p = m.Info as PropertyInfo;
					if (p != null)
					{
						if (p.GetGetMethod(true) == null) throw new FormatException("'" + name + "' cannot be read");
						return Expression.Property(Self(p), p);
					}
					return Expression.Field(Self(m.Info), (FieldInfo)m.Info);
				}
				if (locals.TryGetValue(name, out i)) return Expression.ArrayAccess(Expression.Field(env, LocalsField), Expression.Constant(i));
				if (name == "state") return Expression.Property(env, "State");
				if (name == "frame") return Expression.Property(env, "Frame");
				if (name == "sframe") return Expression.Property(env, "StateFrame");
				throw new FormatException("unknown name '" + name + "'");
			}

			Expression Call(Member m, List<string> items)
			{
				var mi = (MethodInfo)m.Info;
				var ps = mi.GetParameters();
				var names = m.Attr.OptionName ?? new string[0];
				var nums = m.Attr.OptionArgNum ?? new int[0];
				// given[0] holds the positional arguments, given[i + 1] those of option i.
				var given = new List<Expression>[names.Length + 1];
				given[0] = new List<Expression>();
				int cur = 0;
				foreach (var it in items)
				{
					if (it.Length > 1 && it[0] == ':' && char.IsLetter(it[1]))
					{
						cur = Array.IndexOf(names, it.Substring(1)) + 1;
						if (cur == 0) throw new FormatException("'" + m.Attr.Name + "' has no option " + it);
						given[cur] = new List<Expression>();
						continue;
					}
					given[cur].Add(Float(Infix(it)));
				}
				int positional = ps.Length - nums.Sum();
				if (given[0].Count != positional) throw new FormatException("'" + m.Attr.Name + "' takes " + positional + " arguments");
				var args = new List<Expression>(given[0]);
				for (int i = 0; i < names.Length; i++)
				{
					if (given[i + 1] == null)
					{
						for (int k = 0; k < nums[i]; k++) args.Add(C(float.NaN));
						continue;
					}
					if (given[i + 1].Count != nums[i]) throw new FormatException("option :" + names[i] + " takes " + nums[i] + " arguments");
					args.AddRange(given[i + 1]);
				}
				return Expression.Call(Self(mi), mi, args.Select((a, i) => To(a, ps[i].ParameterType)));
			}

			// A method name first makes a call with the rest as its arguments, else an expression.
			Expression Group(string text)
			{
				var items = Split(text);
				if (items.Count == 0) throw new FormatException("a value is missing");
				Member m;
				if (members.TryGetValue(items[0], out m) && m.Info is MethodInfo && (items.Count == 1 || Array.IndexOf(Ops, items[1]) < 0))
				{
					return Call(m, items.Skip(1).ToList());
				}
				return Infix(text);
			}

			Expression Infix(string s)
			{
				int p = 0;
				var e = Compare(s, ref p);
				Skip(s, ref p);
				if (p < s.Length) throw new FormatException("cannot read '" + s + "'");
				return e;
			}

			Expression Compare(string s, ref int p)
			{
				var a = Sum(s, ref p);
				Skip(s, ref p);
				foreach (var op in new[] { "<=", ">=", "==", "!=", "<", ">" })
				{
					if (string.CompareOrdinal(s, p, op, 0, op.Length) != 0) continue;
					p += op.Length;
					Expression x = Float(a), y = Float(Sum(s, ref p)), c;
					switch (op)
					{
						case "<=": c = Expression.LessThanOrEqual(x, y); break;
						case ">=": c = Expression.GreaterThanOrEqual(x, y); break;
						case "==": c = Expression.Equal(x, y); break;
						case "!=": c = Expression.NotEqual(x, y); break;
						case "<": c = Expression.LessThan(x, y); break;
						default: c = Expression.GreaterThan(x, y); break;
					}
					return Expression.Condition(c, C(1), C(0));
				}
				return a;
			}

			Expression Sum(string s, ref int p)
			{
				var a = Product(s, ref p);
				while (true)
				{
					Skip(s, ref p);
					if (p >= s.Length || (s[p] != '+' && s[p] != '-')) return a;
					char o = s[p++];
					a = Arith(o, a, Product(s, ref p));
				}
			}

			Expression Product(string s, ref int p)
			{
				var a = Unary(s, ref p);
				while (true)
				{
					Skip(s, ref p);
					if (p >= s.Length || (s[p] != '*' && s[p] != '/' && s[p] != '%')) return a;
					char o = s[p++];
					a = Arith(o, a, Unary(s, ref p));
				}
			}

			Expression Unary(string s, ref int p)
			{
				Skip(s, ref p);
				if (p < s.Length && s[p] == '-')
				{
					p++;
					return Expression.Negate(Float(Unary(s, ref p)));
				}
				return Primary(s, ref p);
			}

			Expression Primary(string s, ref int p)
			{
				if (p >= s.Length) throw new FormatException("a value is missing in '" + s + "'");
				char c = s[p];
				int b = p;
				if (char.IsDigit(c) || c == '.')
				{
					while (p < s.Length && (char.IsDigit(s[p]) || s[p] == '.')) p++;
					return C(float.Parse(s.Substring(b, p - b), CultureInfo.InvariantCulture));
				}
				if (c == '"')
				{
					int e = s.IndexOf('"', p + 1);
					if (e < 0) throw new FormatException("unclosed \"");
					var str = s.Substring(p + 1, e - p - 1);
					p = e + 1;
					int i = table == null ? -1 : Array.IndexOf(table, str);
					if (i < 0) throw new FormatException("\"" + str + "\" is not in the string table");
					return C(i);
				}
				if (c == '(')
				{
					int e = Close(s, p);
					p = e + 1;
					return Group(s.Substring(b + 1, e - b - 1));
				}
				if (char.IsLetter(c) || c == '_')
				{
					while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_')) p++;
					return Read(s.Substring(b, p - b));
				}
				throw new FormatException("cannot read '" + s.Substring(p) + "'");
			}

			static Expression Arith(char o, Expression a, Expression b)
			{
				a = Float(a);
				b = Float(b);
				switch (o)
				{
					case '+': return Expression.Add(a, b);
					case '-': return Expression.Subtract(a, b);
					case '*': return Expression.Multiply(a, b);
					case '/': return Expression.Divide(a, b);
					default: return Expression.Modulo(a, b);
				}
			}

			static Expression Float(Expression e)
			{
				if (e.Type == typeof(void)) throw new FormatException("a call that gives no value is used as a value");
				return To(e, typeof(float));
			}

			static Expression To(Expression e, Type t)
			{
				return e.Type == t ? e : Expression.Convert(e, t);
			}

			static Expression C(float f)
			{
				return Expression.Constant(f);
			}

			static void Skip(string s, ref int p)
			{
				while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
			}

			static string StripComment(string l)
			{
				bool quote = false;
				for (int i = 0; i < l.Length; i++)
				{
					if (l[i] == '"') quote = !quote;
					else if (!quote && l[i] == '#') return l.Substring(0, i);
				}
				return l;
			}

			// Index of ch outside parentheses and quotes, from start (or -1); ')' closes a level.
			static int IndexOfTop(string s, char ch, int start = 0)
			{
				int depth = 0;
				bool quote = false;
				for (int i = start; i < s.Length; i++)
				{
					char c = s[i];
					if (c == '"') quote = !quote;
					else if (quote) continue;
					else if (depth == 0 && (c == ch || (ch == ' ' && char.IsWhiteSpace(c)))) return i;
					else if (c == '(') depth++;
					else if (c == ')') depth--;
				}
				return -1;
			}

			static int Close(string s, int open)
			{
				int i = IndexOfTop(s, ')', open + 1);
				if (i < 0) throw new FormatException("unclosed (");
				return i;
			}

			static string SplitFirst(string text, out string rest)
			{
				text = text.TrimStart();
				int i = IndexOfTop(text, ' ');
				if (i < 0) i = text.Length;
				rest = text.Substring(i);
				return text.Substring(0, i);
			}

			static List<string> Split(string text)
			{
				var l = new List<string>();
				while (true)
				{
					var f = SplitFirst(text, out text);
					if (f.Length == 0) return l;
					l.Add(f);
				}
			}
		}
	}
}
