// Test helper: one run of the start in its own load context, so that each test has the game's static state
// fresh, driven by the same typed commands a player uses.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Tests
{
	public sealed class Play : IDisposable
	{
		public readonly string Data, Cloud;
		readonly AssemblyLoadContext m_context;
		readonly StringWriter m_log = new StringWriter();
		readonly dynamic m_session;

		/// <summary>Starts the game with the given folders (new temporary ones when null).</summary>
		public Play(string data = null, string cloud = null, int videoReward = 20)
		{
			Data = data ?? NewFolder();
			Cloud = cloud ?? NewFolder();
			m_context = new Isolated();
			foreach (string name in new[] { "Stubs", "Game" }) m_context.LoadFromAssemblyName(new AssemblyName(name));
			Assembly host = m_context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			Type("UnityEngine.Debug").GetField("writer").SetValue(null, TextWriter.Synchronized(m_log));
			m_session = Activator.CreateInstance(host.GetType("Host.Session"), Data, Cloud, videoReward, new StringWriter());
		}

		public static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "gen-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>Starts on hand-made save files (profile.xml, ship_layout.xml, characters.xml) in a new data folder and boards the ship.</summary>
		public static Play Aboard(string profile, string layout, string characters)
		{
			string data = NewFolder();
			File.WriteAllText(Path.Combine(data, "profile.xml"), profile);
			File.WriteAllText(Path.Combine(data, "ship_layout.xml"), layout);
			File.WriteAllText(Path.Combine(data, "characters.xml"), characters);
			Play play = new Play(data);
			play.Board();
			return play;
		}

		/// <summary>Runs the commands and returns what they printed.</summary>
		public string Do(params string[] commands)
		{
			StringWriter output = new StringWriter();
			SetOutput(output);
			foreach (string command in commands)
				if (!m_session.Execute(command)) throw new InvalidOperationException(output.ToString());
			return output.ToString();
		}

		public string Show() { return Do("show"); }

		/// <summary>From the loading screen onto the ship: waits for the connection, touches the radar, waits for the HUD
		/// (looking every step seconds) and returns that screen.</summary>
		public string Board(float step = 0.5f)
		{
			WaitFor("Connection successful");
			Do("click UI Root/LoadingScreen/RadarButton");
			return WaitFor("CoinsLabel", 10f, step);
		}

		/// <summary>An object of this run's scenes by its path, for what show does not print (sprites, positions).</summary>
		public dynamic Find(string path) { return Static("Host.Session", "Find", path); }

		/// <summary>The object's component of the named type (GetComponent), for what show does not print (colours, sprites).</summary>
		public dynamic Component(string path, string type)
		{
			object go = Find(path);
			return go.GetType().GetMethod("GetComponent", System.Type.EmptyTypes).MakeGenericMethod(Type(type)).Invoke(go, null);
		}

		/// <summary>A save file of this run's data folder (profile.xml, ship_layout.xml, characters.xml, settings.xml).</summary>
		public string Read(string file) { return File.ReadAllText(Path.Combine(Data, file)); }

		/// <summary>How many times the part stands in the text.</summary>
		public static int Count(string text, string part) { return text.Split(part).Length - 1; }

		/// <summary>Runs frames until what show prints contains the text (looking every step seconds), or the seconds run out.</summary>
		public string WaitFor(string text, float seconds = 10f, float step = 0.5f)
		{
			string shown = Show();
			for (float t = 0; t < seconds && !shown.Contains(text); t += step) { Do(FormattableString.Invariant($"wait {step}")); shown = Show(); }
			return shown;
		}

		public string Log { get { return m_log.ToString(); } }
		public bool Ended { get { return m_session.Ended; } }

		/// <summary>A type of the game or its stand-ins as loaded for this run.</summary>
		public Type Type(string name)
		{
			foreach (Assembly a in m_context.Assemblies)
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			throw new ArgumentException(name);
		}

		/// <summary>A static member of this run's game code (for the test's own call or a saved value).</summary>
		public object Static(string type, string member, params object[] args)
		{
			Type t = Type(type);
			MethodInfo m = t.GetMethod(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (m != null) return m.Invoke(null, args);
			PropertyInfo p = t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (p != null) return p.GetValue(null);
			return t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		void SetOutput(TextWriter output)
		{
			m_session.Output = output;
		}

		public void Dispose()
		{
			m_session.End();
		}

		/// <summary>Loads the start, the game and the stand-ins afresh; everything else is shared.</summary>
		sealed class Isolated : AssemblyLoadContext
		{
			public Isolated() : base(isCollectible: false) { }
			protected override Assembly Load(AssemblyName name)
			{
				string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				return name.Name is "Host" or "Game" or "Stubs" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}
	}
}
