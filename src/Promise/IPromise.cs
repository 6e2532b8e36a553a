/*
 * Contract for a chainable promise: callbacks for success, failure and completion, plus Then to
 * chain a next promise.
 */
using System;

namespace Promise
{
    public interface IPromise
    {
        void Done(Action callback);
        void Fail(Action<Exception> callback);
        void Always(Action callback);
        IPromise Then(Func<IPromise> nextPromiseFunc);
    }
}
