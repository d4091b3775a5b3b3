// Stand-in for 32feet's InTheHand.Net.Bluetooth (not served here): only the members ZenreDor uses.
// Paired printers come from the IMPRESORAS_BT setting, "Nombre|Direccion|Puerto" entries
// separated by ';'. Each paired address is reached over TCP on 127.0.0.1 at its port, where a
// printer stand-in listens.
using System.Net.Sockets;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        /// <summary>
        /// The address is kept as the text given, with no parsing or validation, unlike 32feet,
        /// which holds it as a number.
        /// </summary>
        readonly string direccion;

        public BluetoothAddress(string direccion)
        {
            this.direccion = direccion;
        }

        public override string ToString()
        {
            return direccion;
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        internal BluetoothDeviceInfo(string nombre, BluetoothAddress direccion, int puerto)
        {
            DeviceName = nombre;
            DeviceAddress = direccion;
            Puerto = puerto;
        }

        public string DeviceName { get; }
        public BluetoothAddress DeviceAddress { get; }
        internal int Puerto { get; }
    }

    public class BluetoothClient : IDisposable
    {
        readonly TcpClient cliente = new();

        public IReadOnlyCollection<BluetoothDeviceInfo> PairedDevices
        {
            get
            {
                var lista = new List<BluetoothDeviceInfo>();
                var ajuste = Environment.GetEnvironmentVariable("IMPRESORAS_BT") ?? string.Empty;
                foreach (var entrada in ajuste.Split(';', StringSplitOptions.RemoveEmptyEntries))
                {
                    var partes = entrada.Split('|');
                    lista.Add(new BluetoothDeviceInfo(partes[0], new BluetoothAddress(partes[1]), int.Parse(partes[2])));
                }
                return lista;
            }
        }

        public bool Connected => cliente.Connected;

        /// <summary>
        /// The service Guid is ignored here; the 32feet client uses it to find the RFCOMM channel
        /// on the device.
        /// </summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            var dispositivo = PairedDevices.FirstOrDefault(d => d.DeviceAddress.ToString() == address.ToString())
                ?? throw new SocketException((int)SocketError.HostNotFound);
            cliente.Connect("127.0.0.1", dispositivo.Puerto);
        }

        public NetworkStream GetStream()
        {
            return cliente.GetStream();
        }

        public void Dispose()
        {
            cliente.Dispose();
        }
    }
}
