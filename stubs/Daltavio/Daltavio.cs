// Replacement of the maker's library (Daltavio.Processes, Daltavio.DataStructures), written from
// the project's calls: a process that runs its work once, and AddOrGetComponent.
using System;
using UnityEngine;

namespace Daltavio.Processes
{
    public abstract class Process
    {
        public enum ProcessStatus
        {
            ToDo,
            Running,
            Success,
            Failed
        }

        public ProcessStatus Status { get; private set; } = ProcessStatus.ToDo;

        public event Action<ProcessStatus> onFinished;

        /// <summary>
        /// Runs Execute once, then reports Success or Failed through onFinished.
        /// </summary>
        public void Start()
        {
            if (Status != ProcessStatus.ToDo) return;
            Status = ProcessStatus.Running;
            Status = Execute() ? ProcessStatus.Success : ProcessStatus.Failed;
            onFinished?.Invoke(Status);
        }

        /// <summary>
        /// The subclass's work; true when it succeeded.
        /// </summary>
        protected abstract bool Execute();
    }
}

namespace Daltavio.DataStructures
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// The T already on the component's GameObject, else a new one.
        /// </summary>
        public static T AddOrGetComponent<T>(this Component component) where T : Component
        {
            return component.TryGetComponent(out T existing) ? existing : component.gameObject.AddComponent<T>();
        }
    }
}
