/*
 * A channel factory for duplex session channels built on the framework's ChannelFactoryBase, whose
 * open overrides run before OnCreateChannel is asked for channels to an address and via URI.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace App.Transport.Sessions {
	class DuplexSessionChannelFactory : ChannelFactoryBase<IDuplexSessionChannel> {
			object innerFactory;
			object pendingOpen;

			protected override IDuplexSessionChannel OnCreateChannel (EndpointAddress address, Uri via)
			{
				return null;
			}

			protected override IAsyncResult OnBeginOpen (TimeSpan timeout, AsyncCallback callback, object state)
			{
				return null;
			}

			protected override void OnEndOpen (IAsyncResult result)
			{
			}

			protected override void OnOpen (TimeSpan timeout)
			{
			}
		}
}
