/*
 * Runs all GPU work on one dedicated background thread that owns a hidden MonoGame game, and each
 * caller blocks in Run until its action has finished there. The constructor starts the thread,
 * then creates the game on it and runs one frame so that a GraphicsDevice exists. Render draws
 * into an offscreen target and copies the pixels back to the caller. Dispose disposes the game on
 * the same thread, then closes the queue and joins the thread.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bismuth.Framework.Tests
{
	/// <summary>
	/// MonoGame binds its GL context to one thread, so one thread owns the game and runs every
	/// GPU step handed to Run.
	/// </summary>
	public sealed class GpuFixture : IDisposable
	{
		class HostGame : Game
		{
			public HostGame() { new GraphicsDeviceManager(this); }
		}

		readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
		readonly Thread _thread;
		HostGame _game;

		public GraphicsDevice Device { get { return _game.GraphicsDevice; } }

		public GpuFixture()
		{
			// The consuming loop waits for work and ends once CompleteAdding is called. Because
			// the thread is a background thread, a stuck action does not keep the process alive.
			_thread = new Thread(() => { foreach (var a in _work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
			_thread.Start();
			Run(() => { _game = new HostGame(); _game.RunOneFrame(); });
		}

		public void Run(Action action)
		{
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				// Any exception is caught on the worker thread and rethrown to the caller inside
				// an AggregateException. done.Set runs after the catch, so Wait returns whether or
				// not the action failed.
				_work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
				done.Wait();
			}
			if (error != null) throw new AggregateException(error);
		}

		public Color[] Render(int width, int height, Action<GraphicsDevice> draw)
		{
			var pixels = new Color[width * height];
			Run(() =>
			{
				using (var target = new RenderTarget2D(Device, width, height))
				{
					Device.SetRenderTarget(target);
					Device.Clear(Color.Transparent);
					draw(Device);
					Device.SetRenderTarget(null);
					// The pixels are copied after the render target is unset, and they come back
					// row by row, so pixel (x, y) is at index y * width + x.
					target.GetData(pixels);
				}
			});
			return pixels;
		}

		public void Dispose()
		{
			Run(() => _game.Dispose());
			_work.CompleteAdding();
			_thread.Join();
		}
	}

	[CollectionDefinition("GPU")]
	public class GpuCollection : ICollectionFixture<GpuFixture> { }
}
