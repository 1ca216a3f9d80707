// Stand-in for Plugin.Connectivity: this machine's network state, which the stand-in device can switch off and on.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }

        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : IConnectivity
    {
        private bool _networkOn = true;

        public ConnectivityImplementation()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => OnConnectivityChanged();
        }

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public bool IsConnected
        {
            get
            {
                // The loopback interface counts as up, so an offline machine still reports
                // connected unless SetNetworkOn(false) is called; the real plugin has no such
                // switch.
                return _networkOn && NetworkInterface.GetAllNetworkInterfaces()
                    .Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            }
        }

        public void SetNetworkOn(bool on)
        {
            _networkOn = on;
            OnConnectivityChanged();
        }

        private void OnConnectivityChanged()
        {
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
        }
    }

    public static class CrossConnectivity
    {
        private static readonly Lazy<ConnectivityImplementation> _current = new Lazy<ConnectivityImplementation>(() => new ConnectivityImplementation());

        public static ConnectivityImplementation Current
        {
            get { return _current.Value; }
        }
    }
}
