using System.Net;

namespace MiriLor.Sensor
{
    /// <summary>
    /// Clase empleada para almacenar los datos de conexión a los diferentes tipos de comunicación.
    /// </summary>
    public class ConnectionData
    {
        #region Variables
        /// <summary>
        /// Only the fields for one connection kind are set; the others keep their defaults, such as
        /// null and 0.
        /// </summary>
        private ConnectionType connectionType;
        private IPAddress ipAddress;
        private int port;
        private string comPort;
        private int baudSpeed;
        #endregion

        #region Constructores
        /// <summary>
        /// Constructor de la clase para conexión a ETHERNET
        /// </summary>
        /// <param name="_connectionType">Tipo de conexión</param>
        /// <param name="_ipAddress">IP</param>
        /// <param name="_port">Puerto</param>
        public ConnectionData(ConnectionType _connectionType, IPAddress _ipAddress, int _port)
        {
            connectionType = _connectionType;
            ipAddress = _ipAddress;
            port = _port;
        }

        /// <summary>
        /// Constructor de la clase para conexión a SERIAL
        /// </summary>
        /// <param name="_connectionType">Tipo de conexión</param>
        /// <param name="_comPort">Puerto COM</param>
        /// <param name="_baudSpeed">Velocidad BAUD</param>
        public ConnectionData(ConnectionType _connectionType, string _comPort, int _baudSpeed)
        {
            connectionType = _connectionType;
            comPort = _comPort;
            baudSpeed = _baudSpeed;
        }
        #endregion
        public ConnectionType ConnectionType
        {
            get { return connectionType; }
        }
        public IPAddress IpAddress
        {
            get { return ipAddress; }
        }
        public int Port
        {
            get { return port; }
        }
        public string ComPort
        {
            get { return comPort; }
        }
        public int BaudSpeed
        {
            get { return baudSpeed; }
        }
    }
}
