// Stands in for Android.Gms.Tasks and Android.Gms.Extensions (Play Services tasks and awaiting them).
using System.Runtime.CompilerServices;

namespace Android.Gms.Tasks
{
    /// <summary>A Play Services task: completes once with a result and tells its listeners.</summary>
    public class Task
    {
        readonly TaskCompletionSource<Java.Lang.Object?> completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

        internal static Task FromResult(Java.Lang.Object? result)
        {
            var task = new Task();
            task.completion.SetResult(result);
            return task;
        }

        internal System.Threading.Tasks.Task<Java.Lang.Object?> AsTask() => completion.Task;

        public bool IsSuccessful => completion.Task.IsCompletedSuccessfully;

        public Java.Lang.Object? Result => IsSuccessful ? completion.Task.Result : throw new InvalidOperationException("Task is not yet complete");

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            // The listener runs on a thread-pool thread here, unlike Play Services, which calls it
            // on the app's main thread.
            completion.Task.ContinueWith(_ => listener.OnComplete(this), TaskScheduler.Default);
            return this;
        }
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object?> GetAwaiter(this Android.Gms.Tasks.Task task) => task.AsTask().GetAwaiter();
    }
}
