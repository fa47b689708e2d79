// Stands in for RSG's Promise (no value): the same synchronous promise as Promise<T>, carrying nothing.
using System;

namespace RSG
{
	public class Promise : IPromise
	{
		private readonly Promise<object> settled = new Promise<object>();

		public PromiseState CurState => settled.CurState;

		public static IPromise Resolved()
		{
			var promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public void Resolve() => settled.Resolve(null);

		public void Reject(Exception exception) => settled.Reject(exception);

		public IPromise Then(Action onResolved) => settled.Then(value => onResolved());

		public IPromise Catch(Action<Exception> onRejected)
		{
			settled.Catch(onRejected);
			return this;
		}
	}
}
