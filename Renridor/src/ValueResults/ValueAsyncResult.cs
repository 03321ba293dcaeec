/*
 * A concrete typed result that can be constructed publicly; WaitForResult waits, rethrows any
 * stored error and returns the value.
 */
using System;
using Renridor.Team2.Communication;
using TypedResults;

namespace ValueResults
{
	class ValueAsyncResult<T> : TypedAsyncResult<T> {
			public ValueAsyncResult (AsyncCallback callback, object state)
				: base (callback, state)
			{
			}

			public static T WaitForResult (IAsyncResult result)
			{
				// This accepts any TypedAsyncResult<T>, not only this class.
				var asyncResult = (TypedAsyncResult<T>)AsyncResult.End<TypedAsyncResult<T>> (result);
				return asyncResult.Value;
			}
		}

}
