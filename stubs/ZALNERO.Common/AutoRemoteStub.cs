// Stands in for the ZALNERO.Common.AutoRemoteStub library: the remote-object client over a link.
// Over the stand-in link the instrument's objects are reached directly, without proxies.
namespace ZALNERO.Common.AutoRemoteStub
{
    using System;
    using System.Collections.Generic;

    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.InterfaceRemoteControl;
    using ZALNERO.Common.StandardCommunication;

    public class RemoteControlClientSide
    {
        /// <param name="communication">The link.</param>
        /// <param name="types">The types that may cross the link; direct calls need no list.</param>
        public RemoteControlClientSide(IStandardCommunication communication, IEnumerable<Type> types)
        {
            this.Communication = communication;
        }

        public IStandardCommunication Communication { get; }

        /// <summary>
        /// The support requests of the connected instrument, or null.
        /// </summary>
        public ISupportRequest SupportRequest => this.GetRootObject()?.GetInterface<ISupportRequest>();

        /// <summary>
        /// The master object of the connected instrument, or null.
        /// </summary>
        public IMasterInterface GetRootObject()
        {
            return (this.Communication as UsbCommunication.UsbCommunication)?.Instrument;
        }

        /// <summary>
        /// Called once the link is up; direct calls need no set-up.
        /// </summary>
        public void Connected()
        {
        }

        /// <summary>
        /// Called before the link goes down; direct calls hold nothing to release.
        /// </summary>
        public void CleanUp()
        {
        }
    }
}
