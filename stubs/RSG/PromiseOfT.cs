// Stands in for RSG's Promise<T>: synchronous; handlers added to a settled promise run at once, Resolve and Reject run the waiting ones.
using System;
using System.Collections.Generic;

namespace RSG
{
	public class Promise<PromisedT> : IPromise<PromisedT>
	{
		private readonly List<Action> waiting = new List<Action>();
		private PromisedT value;
		private Exception rejection;

		public PromiseState CurState { get; private set; }

		public static IPromise<PromisedT> Resolved(PromisedT value)
		{
			var promise = new Promise<PromisedT>();
			promise.Resolve(value);
			return promise;
		}

		public static IPromise<PromisedT> Rejected(Exception exception)
		{
			var promise = new Promise<PromisedT>();
			promise.Reject(exception);
			return promise;
		}

		public void Resolve(PromisedT value)
		{
			this.value = value;
			Settle(PromiseState.Resolved);
		}

		public void Reject(Exception exception)
		{
			rejection = exception;
			Settle(PromiseState.Rejected);
		}

		/// <summary>
		/// The returned promise resolves once the handler has run, or rejects with what the handler
		/// threw; a rejection passes through untouched.
		/// </summary>
		public IPromise Then(Action<PromisedT> onResolved)
		{
			var next = new Promise();
			WhenSettled(() =>
			{
				if (CurState == PromiseState.Rejected)
				{
					next.Reject(rejection);
					return;
				}
				try
				{
					onResolved(value);
				}
				catch (Exception exception)
				{
					next.Reject(exception);
					return;
				}
				next.Resolve();
			});
			return next;
		}

		/// <summary>
		/// Handles a rejection and passes it on: this same promise is returned, so what follows runs
		/// only if it resolved.
		/// </summary>
		public IPromise<PromisedT> Catch(Action<Exception> onRejected)
		{
			WhenSettled(() =>
			{
				if (CurState == PromiseState.Rejected) onRejected(rejection);
			});
			return this;
		}

		public void Done(Action<PromisedT> onResolved)
		{
			WhenSettled(() =>
			{
				if (CurState == PromiseState.Resolved) onResolved(value);
			});
		}

		private void WhenSettled(Action handler)
		{
			if (CurState == PromiseState.Pending) waiting.Add(handler);
			else handler();
		}

		private void Settle(PromiseState state)
		{
			CurState = state;
			var handlers = waiting.ToArray();
			waiting.Clear();
			foreach (var handler in handlers) handler();
		}
	}
}
