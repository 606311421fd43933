// Stands in for the maker's script engine (Masa.ScriptEngine): loads .mss scripts and runs them on
// the game's objects through the members those mark with [ScriptMember]. The language is ours:
//
// Files: data/script/<dir>/<key>.mss; the key is the file name without extension. One statement a
// line, '#' starts a comment. A line "init:", "update:", "state N:" or "label NAME:" starts a part;
// lines before any of them belong to init.
//   init        runs once, inside ScriptManager.GetScript.
//   update      runs on every ScriptRunner.Update, before the state's part.
//   state N     runs on every Update while (int)State == N (State starts at 0).
//   label NAME  runs when the action from GetLabelAction("NAME") is called (dead, rebuild).
// Statements (several on one line are separated by ';'):
//   name a b :opt c d   calls the method `name`: its positional arguments, then options by name
//                       with as many arguments as the option takes; an option left out gives NaN.
//   name = expr         sets the property or field `name` ("name expr" does the same); += -= *= /=
//                       work too. A name that is no member is a local variable of the object
//                       (starts at 0, kept between frames).
//   state = N           changes the state: StateFrame starts again from 0 (also for the same N).
//   if cond ...         runs the rest of the line when cond is not 0.
// Frame conditions, at the start of a line, on StateFrame (frames since the state began, 0 on the
// first Update of a state): @A (frame A), @A..B (A to B), @A.. (A on), and %K after any of these
// for every K frames counted from A (@%30, @60..300%10, @20%40).
// Arguments are separated by spaces; one with spaces inside goes in parentheses: (x + 10).
// Expressions: numbers, + - * / %, comparisons < > <= >= == != (giving 1 or 0), parentheses,
// properties, fields, locals, state, frame, sframe (StateFrame), methods that return a value: a bare
// name when they take no positional argument, otherwise (name a b :opt c). "text" is the index of
// text in the string table given at load time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Masa.ScriptEngine
{
	/// <summary>
	/// Makes a method, property or field (float) usable from scripts under the given name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public class ScriptMemberAttribute : Attribute
	{
		public string Name { get; private set; }
		public string[] OptionName { get; set; }
		public int[] OptionArgNum { get; set; }

		public ScriptMemberAttribute(string name)
		{
			Name = name;
		}

		public ScriptMemberAttribute(string name, string[] optionNames, int[] optionArgNums)
		{
			Name = name;
			OptionName = optionNames;
			OptionArgNum = optionArgNums;
		}
	}

	/// <summary>
	/// The state of one running script: its object, state, frame counters and locals.
	/// </summary>
	public class SimpleEnvironment
	{
		internal readonly object Target;
		internal readonly float[] Locals;
		internal bool Started;
		internal bool Hold = true;	// the next Update keeps StateFrame at 0: the state has just begun
		float state;

		internal SimpleEnvironment(object target, int locals)
		{
			Target = target;
			Locals = new float[locals];
		}

		public float State
		{
			get { return state; }
			set
			{
				state = value;
				StateFrame = 0;
				Hold = true;
			}
		}

		public float Frame { get; set; }

		public float StateFrame { get; set; }
	}

	/// <summary>
	/// One script bound to one object.
	/// </summary>
	public class ScriptRunner
	{
		readonly CompiledScript script;

		public SimpleEnvironment Environment { get; private set; }

		public float State
		{
			get { return Environment.State; }
		}

		internal ScriptRunner(CompiledScript script, object target)
		{
			this.script = script;
			Environment = new SimpleEnvironment(target, script.LocalCount);
		}

		public void Update()
		{
			var env = Environment;
			if (env.Started)
			{
				env.Frame++;
				if (!env.Hold) env.StateFrame++;
			}
			env.Started = true;
			env.Hold = false;
			if (script.Update != null) script.Update(env);
			// A state changed by the update part begins on the next Update.
			Action<SimpleEnvironment> part;
			if (!env.Hold && script.States.TryGetValue((int)env.State, out part)) part(env);
		}

		public Action<SimpleEnvironment> GetLabelAction(string name)
		{
			Action<SimpleEnvironment> a;
			return script.Labels.TryGetValue(name, out a) ? a : null;
		}
	}

	/// <summary>
	/// Loads scripts from baseDir and hands out runners by key.
	/// </summary>
	public class ScriptManager
	{
		readonly string baseDir;
		// A key may be loaded for several target types (directories of different objects).
		readonly Dictionary<string, List<CompiledScript>> scripts = new Dictionary<string, List<CompiledScript>>();

		public ScriptManager(string baseDir)
		{
			this.baseDir = Normalize(baseDir);
		}

		static string Normalize(string path)
		{
			return path.Replace('\\', '/');
		}

		string[] Files(string dir)
		{
			var files = Directory.GetFiles(Path.Combine(baseDir, Normalize(dir)), "*.mss");
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		/// <summary>
		/// Our scripts ship as plain files under the base directory; there is no pack, so nothing is
		/// read here.
		/// </summary>
		public void LoadPackedScript(string path)
		{
		}

		public IEnumerable<string> EnumrateDirectoryScriptByKey(string dir)
		{
			return Files(dir).Select(Path.GetFileNameWithoutExtension).ToArray();
		}

		/// <summary>
		/// Loads every script of dir (not its subfolders) for objects of type target. extraNames are
		/// labels every script there answers (an empty action where the script has none).
		/// </summary>
		public void LoadFromDirectory(string dir, Type target, string[] table, string[] extraNames = null)
		{
			foreach (var f in Files(dir))
			{
				Add(f, target, table, extraNames);
			}
		}

		public void Load(string path, Type target)
		{
			Add(Path.Combine(baseDir, Normalize(path)), target, null, null);
		}

		void Add(string file, Type target, string[] table, string[] labels)
		{
			var s = ExpressionTreeMaker.Compile(file, File.ReadAllLines(file), target, table, labels);
			var key = Path.GetFileNameWithoutExtension(file);
			List<CompiledScript> list;
			if (!scripts.TryGetValue(key, out list))
			{
				scripts[key] = list = new List<CompiledScript>();
			}
			list.RemoveAll(i => i.Target == target);
			list.Add(s);
		}

		/// <summary>
		/// Binds the script key to target and runs its init part.
		/// </summary>
		public ScriptRunner GetScript(object target, string key)
		{
			List<CompiledScript> list;
			if (scripts.TryGetValue(key, out list))
			{
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (!list[i].Target.IsInstanceOfType(target)) continue;
					var runner = new ScriptRunner(list[i], target);
					if (list[i].Init != null) list[i].Init(runner.Environment);
					return runner;
				}
			}
			throw new KeyNotFoundException("no script '" + key + "' loaded for " + target.GetType().Name);
		}
	}
}
