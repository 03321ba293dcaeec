/*
 * A result that carries a value of type T: SetResult stores the value and then completes, and
 * EndOperation waits and returns it.
 */
using System;
using Renridor.Team2.Communication;

namespace TypedResults {
	abstract class TypedAsyncResult<T> : AsyncResult {
			T data;

			protected TypedAsyncResult (AsyncCallback callback, object state)
				: base (callback, state)
			{
			}

			public T Value { get { return data; } }

			protected void SetResult (T data, bool completedSynchronously)
			{
				// The value is stored before Complete runs, so the callback and End can already
				// read it.
				this.data = data;
				base.Complete (completedSynchronously);
			}

			public static T EndOperation (IAsyncResult result)
			{
				var asyncResult = (TypedAsyncResult<T>)AsyncResult.End<TypedAsyncResult<T>> (result);
				return asyncResult.Value;
			}
		}
}
