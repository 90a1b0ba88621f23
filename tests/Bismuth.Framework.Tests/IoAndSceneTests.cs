/*
 * Covers saving and loading input mappings and XML data files through two serializer classes, and
 * the order in which the scene manager calls transitions and scenes. Each test instance gets its
 * own temp directory, which Dispose deletes. Serializer returns either the Helpers or the Xml
 * XmlSerializer as dynamic, so one test body runs against both. Scene and Transition only append
 * to a shared log, which captures the exact order of calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bismuth.Framework.Input;
using Bismuth.Framework.SceneFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Bismuth.Framework.Tests.AnimationTests;

namespace Bismuth.Framework.Tests
{
	/// <summary>
	/// Public settable properties let the mapping round-trip through XML, and a property that was
	/// never set loads back as null.
	/// </summary>
	public class Mapping : IInputMapping
	{
		public ActionInput Jump { get; set; }
		public int Version { get; set; }
	}

	public class IoAndSceneTests : IDisposable
	{
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		public void Dispose() { Directory.Delete(_dir, true); }

		[Fact]
		public void InputMappingSavesAndLoads()
		{
			var input = new InputManager();
			string file = Path.Combine(_dir, "input.xml");
			// The second save has fewer keys than the first, yet the loaded mapping holds only its
			// two keys and no mouse binding, so the file is fully replaced.
			input.Save(new Mapping { Jump = new ActionInput(Keys.A, Keys.B, Keys.C, Keys.D) }, file);
			input.Save(new Mapping { Jump = new ActionInput(Keys.Space, Keys.W), Version = 3 }, file);
			var loaded = input.Load<Mapping>(file);
			Assert.Equal(new[] { Keys.Space, Keys.W }, loaded.Jump.Keyboard);
			Assert.Null(loaded.Jump.Mouse);
			Assert.Equal(3, loaded.Version);
		}

		[Fact]
		public void MissingInputMappingLoadsAsNew()
		{
			// A missing file gives a new, non-null Mapping with nothing set.
			var loaded = new InputManager().Load<Mapping>(Path.Combine(_dir, "none.xml"));
			Assert.Null(loaded.Jump);
		}

		static dynamic Serializer(bool helpers)
		{
			return helpers ? (dynamic)new Helpers.XmlSerializer<Mapping>() : new Xml.XmlSerializer<Mapping>();
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void XmlSerializerSavesAndLoads(bool helpers)
		{
			string file = Path.Combine(_dir, "data.xml");
			// A shorter save replaces a longer file whole.
			Serializer(helpers).Save(file, new Mapping { Jump = new ActionInput(Keys.A, Keys.B, Keys.C) });
			Serializer(helpers).Save(file, new Mapping { Version = 7 });
			Mapping loaded = Serializer(helpers).Load(file);
			Assert.Equal(7, loaded.Version);
			Assert.Null(loaded.Jump);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void XmlSerializerDefaultsForMissingFiles(bool helpers)
		{
			var fallback = new Mapping();
			// A missing file returns the given fallback instance itself, or null when none is
			// given. Opening with FileMode.Open throws FileNotFoundException instead, and XML that
			// is cut short throws InvalidOperationException.
			Assert.Same(fallback, Serializer(helpers).Load(Path.Combine(_dir, "a.xml"), fallback));
			Assert.Null(Serializer(helpers).Load(Path.Combine(_dir, "b.xml")));
			Assert.Throws<FileNotFoundException>(() => Serializer(helpers).Load(Path.Combine(_dir, "c.xml"), FileMode.Open));
			string bad = Path.Combine(_dir, "bad.xml");
			File.WriteAllText(bad, "<Mapping>");
			Assert.Throws<InvalidOperationException>(() => Serializer(helpers).Load(bad));
		}

		class Scene : GameScene
		{
			readonly List<string> _log;
			readonly string _name;
			public Scene(SceneManager m, List<string> log, string name) : base(m) { _log = log; _name = name; }
			public override void Update(GameTime gameTime) { _log.Add(_name + ".Update"); }
			public override void Draw(GameTime gameTime) { _log.Add(_name + ".Draw"); }
		}

		class Transition : ISceneTransition
		{
			readonly List<string> _log;
			/// <summary>
			/// Reports finished after exactly two updates.
			/// </summary>
			int _steps = 2;
			public Transition(List<string> log) { _log = log; }
			public bool IsFinished { get { return _steps == 0; } }
			public void Begin(GameScene currentScene, GameScene nextScene) { _log.Add("Begin " + (currentScene != null) + " " + (nextScene != null)); }
			public void Update(GameTime gameTime) { _steps--; _log.Add("T.Update"); }
			public void Draw(GameTime gameTime) { _log.Add("T.Draw"); }
		}

		[Fact]
		public void ChangeSceneRunsTheTransitionThenTheNewScene()
		{
			var log = new List<string>();
			var manager = new SceneManager();
			manager.AddScene("menu", new Scene(manager, log, "menu"));
			manager.AddScene("game", new Scene(manager, log, "game"));
			// With no current scene, Begin sees only the next one. The first two updates go to the
			// transition, and the third reaches menu. During the second change, the Draw that
			// follows the transition's last update already goes to game, not to the transition.
			manager.ChangeScene("menu", new Transition(log));
			manager.Update(Ms(16));
			manager.Update(Ms(16));
			manager.Update(Ms(16));
			manager.ChangeScene("game", new Transition(log));
			for (int i = 0; i < 3; i++)
			{
				manager.Update(Ms(16));
				manager.Draw(Ms(16));
			}
			Assert.Equal(new[] { "Begin False True", "T.Update", "T.Update", "menu.Update", "Begin True True",
				"T.Update", "T.Draw", "T.Update", "game.Draw", "game.Update", "game.Draw" }, log);
			// An unknown scene name throws KeyNotFoundException.
			Assert.Throws<KeyNotFoundException>(() => manager.ChangeScene("none", new Transition(log)));
		}
	}
}
