/*
 * Holds the outcome of one asynchronous operation. Success stores a result, and Fail stores an
 * exception and sets IsFailed; both mark the handle completed and raise Completed. Only code in
 * the same assembly can settle a handle.
 */
using System;

namespace ALVERIX.SolvaZo.Core
{
    [Serializable]
    public class ProvideHandle<T>
    {
        public T Result { get; private set; }
        public Exception OperationException { get; private set; }
        public bool IsCompleted { get; private set; }
        public bool IsFailed { get; private set; }

        /// <summary>
        /// Handlers receive the handle on success and on failure alike.
        /// </summary>
        public event Action<ProvideHandle<T>> Completed;

        internal void Success(T value)
        {
            Result      = value;
            IsCompleted = true;
            Completed?.Invoke(this);
        }

        /// <summary>
        /// IsCompleted is also true after a failure, so callers check IsFailed before reading
        /// Result, which is left at its default.
        /// </summary>
        internal void Fail(Exception exception)
        {
            OperationException = exception;
            IsCompleted        = true;
            IsFailed           = true;
            Completed?.Invoke(this);
        }
    }
}
