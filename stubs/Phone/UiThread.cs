// Stands in for Android's main looper: the app's one UI thread, which MAUI's dispatcher, MainThread and the UI's async continuations run on.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Phone;

sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
	readonly BlockingCollection<Action> queue = new();
	readonly Thread thread;
	readonly Action<Exception> crashed;
	int pending;

	/// <summary>An exception a piece of work throws goes to <paramref name="crashed"/>; the loop goes on.</summary>
	public UiThread(Action<Exception> crashed)
	{
		this.crashed = crashed;
		thread = new Thread(Loop) { IsBackground = true, Name = "main" };
		thread.Start();
	}

	void Loop()
	{
		SetSynchronizationContext(this);
		foreach (var work in queue.GetConsumingEnumerable())
		{
			try
			{
				work();
			}
			catch (Exception e)
			{
				crashed(e);
			}
			finally
			{
				Interlocked.Decrement(ref pending);
			}
		}
	}

	/// <summary>Work is queued or running.</summary>
	public bool IsBusy => Volatile.Read(ref pending) > 0;

	public bool IsOnThread => Thread.CurrentThread == thread;

	/// <summary>Once the app has closed (Stop), work posted by its leftover timers is dropped.</summary>
	public void Post(Action work)
	{
		Interlocked.Increment(ref pending);
		if (!queue.IsAddingCompleted)
		{
			try
			{
				queue.Add(work);
				return;
			}
			catch (InvalidOperationException) { }
		}
		Interlocked.Decrement(ref pending);
	}

	public void Stop() => queue.CompleteAdding();

	/// <summary>Runs the work on the UI thread; the task ends when the work's own task does.</summary>
	public Task<T> Run<T>(Func<Task<T>> work)
	{
		var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
		Post(async () =>
		{
			try
			{
				done.SetResult(await work());
			}
			catch (Exception e)
			{
				done.SetException(e);
			}
		});
		return done.Task;
	}

	public Task<T> Run<T>(Func<T> work) => Run(() => Task.FromResult(work()));

	public override void Post(SendOrPostCallback d, object? state) => Post(() => d(state));

	public override void Send(SendOrPostCallback d, object? state)
	{
		if (IsOnThread)
			d(state);
		else
			Run(() => { d(state); return true; }).Wait();
	}

	public override SynchronizationContext CreateCopy() => this;

	public bool IsDispatchRequired => !IsOnThread;

	public bool Dispatch(Action action)
	{
		Post(action);
		return true;
	}

	public bool DispatchDelayed(TimeSpan delay, Action action)
	{
		_ = Task.Delay(delay).ContinueWith(_ => Post(action), TaskScheduler.Default);
		return true;
	}

	public IDispatcherTimer CreateTimer() => new Timer(this);

	/// <summary>The app has one looper, so every thread gets the UI thread's dispatcher.</summary>
	public IDispatcher GetForCurrentThread() => this;

	sealed class Timer(UiThread ui) : IDispatcherTimer
	{
		System.Threading.Timer? timer;

		public TimeSpan Interval { get; set; }
		public bool IsRepeating { get; set; } = true;
		public bool IsRunning => timer != null;
		public event EventHandler? Tick;

		public void Start()
		{
			Stop();
			timer = new System.Threading.Timer(_ => ui.Post(Fire), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
		}

		public void Stop()
		{
			timer?.Dispose();
			timer = null;
		}

		void Fire()
		{
			if (!IsRunning)
				return;
			if (!IsRepeating)
				Stop();
			Tick?.Invoke(this, EventArgs.Empty);
		}
	}
}
