using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Da;

using MsgCmd = FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>;

public static partial class Program
{
	/// <summary>
	/// The start: <c>Da &lt;output-folder&gt; &lt;snapshot.xer&gt;...</c> opens the snapshots, analyses
	/// them, writes the report into the output folder and exits. Returns 0 once it exits, 1 when the
	/// dataset cannot be opened (or the loop fails), 2 on a usage error.
	/// </summary>
	public static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: Da <output-folder> <snapshot.xer>...");
			return 2;
		}
		var appCtx = new Types.ApplicationContext(args.Skip(1).ToArray(), args[0]);
		var loop = new MainLoop();
		SynchronizationContext.SetSynchronizationContext(loop);
		var window = new ConsoleWindow(loop);
		var program = Elmish.ProgramModule.mkProgram(
			FuncConvert.FromFunc<Unit, Tuple<Model, MsgCmd>>(init),
			FuncConvert.FromFunc<Msg, Model, Tuple<Model, MsgCmd>>((msg, model) => update(appCtx, msg, model)),
			FuncConvert.FromFunc<Model, FSharpFunc<Msg, Unit>, Unit>(window.view));
		program = Elmish.ProgramModule.withSyncDispatch(FuncConvert.FromFunc<FSharpFunc<Msg, Unit>, FSharpFunc<Msg, Unit>>(loop.syncDispatch), program);
		program = Elmish.ProgramModule.withErrorHandler(FuncConvert.FromAction<Tuple<string, Exception>>(window.onError), program);
		Elmish.ProgramModule.runWith(null, program);
		loop.run();
		return window.exitCode;
	}

	/// <summary>
	/// The main thread's queue of actions, and the SynchronizationContext that posts into it: every
	/// dispatch, and every Progress report made on the main thread, runs there, one at a time.
	/// </summary>
	internal sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<Action> actions = new BlockingCollection<Action>();
		volatile bool stopped;

		public override void Post(SendOrPostCallback d, object state) => actions.Add(() => d(state));

		/// <summary>Elmish's dispatch, marshalled onto the main thread.</summary>
		internal FSharpFunc<Msg, Unit> syncDispatch(FSharpFunc<Msg, Unit> dispatch) =>
			FuncConvert.FromAction<Msg>(msg => actions.Add(() => dispatch.Invoke(msg)));

		/// <summary>Runs the queued actions until stop is called.</summary>
		internal void run()
		{
			while (!stopped)
				actions.Take()();
		}

		internal void stop()
		{
			stopped = true;
			actions.Add(() => { });
		}
	}

	/// <summary>
	/// Plays the window's part: prints one status line per model change, opens the snapshots at
	/// the start, exports the report once the dataset is analysed, and exits once a message is
	/// shown (the report's outcome, or why the dataset could not be opened).
	/// </summary>
	internal sealed class ConsoleWindow
	{
		readonly MainLoop loop;
		Model shown;
		bool reportRequested;
		internal int exitCode;

		internal ConsoleWindow(MainLoop loop)
		{
			this.loop = loop;
		}

		internal Unit view(Model model, FSharpFunc<Msg, Unit> dispatch)
		{
			if (shown != null && model.Equals(shown))
				return null;
			var first = shown == null;
			shown = model;
			Console.WriteLine(statusLine(model));
			if (first)
				dispatch.Invoke(Msg.OpenDataset);
			else if (model.isShuttingDown)
				loop.stop();
			else if (model.modalDisplay.IsSimpleMessage)
			{
				// A message while no dataset is open says why the dataset cannot be opened.
				if (model.dataset.IsNone)
					exitCode = 1;
				dispatch.Invoke(Msg.Exit);
			}
			else if (model.dataset.IsSome && model.modalDisplay.IsNoModal && !reportRequested)
			{
				reportRequested = true;
				dispatch.Invoke(Msg.ExportReport);
			}
			return null;
		}

		internal void onError(Tuple<string, Exception> error)
		{
			Console.Error.WriteLine(error.Item1 + " " + error.Item2.Message);
			exitCode = 1;
			loop.stop();
		}

		static string statusLine(Model model)
		{
			var dataset = model.dataset.IsSome ? model.dataset.Value.datasetName : "no dataset";
			if (model.isShuttingDown)
				return dataset + ": exiting";
			return dataset + ": " + model.modalDisplay.Tag switch
			{
				0 => "ready",
				1 => ((ModalDisplay.SimpleMessage)model.modalDisplay).item,
				2 => "analysing",
				_ => "exporting the report",
			};
		}
	}
}
