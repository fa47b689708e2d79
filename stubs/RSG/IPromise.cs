// Stands in for RSG's C# promises (namespace RSG): the promise interfaces and states the game uses.
using System;

namespace RSG
{
	public enum PromiseState { Pending, Rejected, Resolved }

	public interface IPromise
	{
		IPromise Then(Action onResolved);
		IPromise Catch(Action<Exception> onRejected);
	}

	public interface IPromise<PromisedT>
	{
		IPromise Then(Action<PromisedT> onResolved);
		IPromise<PromisedT> Catch(Action<Exception> onRejected);
		void Done(Action<PromisedT> onResolved);
	}
}
