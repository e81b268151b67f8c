// Stands in for the ZALNERO.Common.GeneralHardware library: the hardware contract that
// SpiritHardware implements and the instrument answers, with its delegates, enums and errors.
namespace ZALNERO.Common.GeneralHardware
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using ZALNERO.Common.StandardCommunication;

    public delegate void ConnectionLostDelegate();

    public delegate void ConnectionEstablishedDelegate();

    public delegate void CommunicationChangedDelegate(IStandardCommunication communication);

    public delegate void EndMeasurementDelegate(int errorCode);

    /// <summary>
    /// A piece of hardware: its connection, its interfaces and its measurements.
    /// </summary>
    public interface IGeneralHardware
    {
        event ConnectionLostDelegate ConnectionLost;

        IList<long> DetectedHardware { get; }

        long Serial { get; }

        bool Connected { get; }

        string ProductName { get; }

        IMeasurement RunningMeasurement { get; }

        bool Connect(long serialnumber);

        void Disconnect();

        /// <summary>
        /// Returns null when the hardware has no such interface.
        /// </summary>
        T GetInterface<T>();

        T CreateMeasurement<T>();

        bool GetFeatureSupported(string name);
    }

    public interface ICommunicationControl
    {
        IStandardCommunication Communication { get; set; }
    }

    /// <summary>
    /// Tells which methods the connected instrument's interfaces offer.
    /// </summary>
    public interface ISupportRequest
    {
        /// <summary>
        /// True when T on the instrument has the given overload of the named method.
        /// </summary>
        bool HasMethod<T>(string name, int overload);
    }

    public interface IMeasurement
    {
        void Stop();
    }

    /// <summary>
    /// An application's view of the hardware connection.
    /// </summary>
    public interface IHardwareModel : INotifyPropertyChanged
    {
        event Action Disconnecting;

        bool IsConnected { get; }

        T GetInterface<T>();
    }

    public enum HardwareId
    {
        Fit100,
        Aurical,
        Affinity,
        Astra3,
        MontBlanc,
        MonteBianco
    }

    public enum ConnectionType
    {
        Usb
    }

    public enum ErrorCode
    {
        Success = 0,
        FailedToCalibrateNotAcceptable
    }

    public class GeneralErrorException : Exception
    {
    }

    public class DeviceNotFoundException : Exception
    {
    }

    public class ObjectInvalidException : Exception
    {
    }
}

namespace ZALNERO.Common.GeneralHardware.Audiometer
{
    public interface IAudiometer
    {
        IVirtualChannel VirtualChannel1 { get; }

        IVirtualChannel VirtualChannel2 { get; }

        object Monitor1 { get; }

        object Monitor2 { get; }
    }

    public interface IVirtualChannel
    {
        object HardwareChannel1 { get; }

        object HardwareChannel2 { get; }
    }

    /// <summary>
    /// Audiometer constants; SpiritHardware names the class but uses none.
    /// </summary>
    public static class Constants
    {
    }
}
