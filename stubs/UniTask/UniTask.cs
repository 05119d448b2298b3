// Stand-in for Cysharp UniTask: only the UniTask type, used as the return type of an async method.
// It wraps a System.Threading.Tasks.Task and has the builder that lets `async UniTask` compile and run.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task Task;
        internal UniTask(Task task) { Task = task; }
        /// <summary>
        /// The awaiter is the wrapped Task's, so an await resumes on any captured synchronization
        /// context as a Task does; Cysharp's UniTask uses its own awaiter, which does not capture
        /// it.
        /// </summary>
        public TaskAwaiter GetAwaiter() => (Task ?? System.Threading.Tasks.Task.CompletedTask).GetAwaiter();
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder m_Builder;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { m_Builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(m_Builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => m_Builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => m_Builder.SetStateMachine(stateMachine);
        public void SetResult() => m_Builder.SetResult();
        public void SetException(Exception exception) => m_Builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => m_Builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => m_Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
