/*
 * Ends an operation passed as a plain object, waiting for it and rethrowing any stored error, and
 * discards the value.
 */
using System;
using Renridor.Team2.Communication;
using ValueResults;

namespace ChannelResults
{
	class ChannelAsyncResult : AsyncResult {
			ChannelAsyncResult (AsyncCallback callback, object state)
				: base (callback, state)
			{
			}
			
			public static void HandleResult (object result)
			{
				End<ValueAsyncResult<object>> ((IAsyncResult) result);
			}
		}
}
