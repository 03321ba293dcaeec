/*
 * A transport binding element that holds a scheme value, carries it over through Clone, and tells
 * the channel builder it can make factories and listeners for any channel type.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Transport {
	class BlueTransportBindingElement : TransportBindingElement, IPolicyExportExtension {
		object scheme;

		internal BlueTransportBindingElement (string scheme)
		{
			this.scheme = scheme;
		}

		/// <summary>
		/// Clone uses this copy constructor: the base constructor copies the inherited transport
		/// settings, and this one copies the scheme.
		/// </summary>
		protected BlueTransportBindingElement (BlueTransportBindingElement elem)
			: base (elem)
		{
			this.scheme = elem.scheme;
		}

		public override string Scheme { get {
					return null;
				} }

		public override IChannelFactory<TChannel> BuildChannelFactory<TChannel> (BindingContext context)
		{
			return null;
		}

		public override IChannelListener<TChannel> BuildChannelListener<TChannel> (BindingContext context)
		{
			return null;
		}

		public override bool CanBuildChannelFactory<TChannel> (BindingContext context)
		{
			// Returns true for every TChannel and every context without looking at either.
			return true;
		}

		public override bool CanBuildChannelListener<TChannel> (BindingContext context)
		{
			return true;
		}

		public override T GetProperty<T> (BindingContext context)
		{
			return base.GetProperty<T> (context);
		}

		void IPolicyExportExtension.ExportPolicy(MetadataExporter o, PolicyConversionContext _)
		{
		}

		public override BindingElement Clone()
		{
			return new BlueTransportBindingElement (this);
		}
	}
}
