/*
 * Serial-port implementation of the sensor connection. Connect opens the port at the configured
 * speed with 8 data bits, no parity and one stop bit, and ExecuteCommand then runs one
 * request/reply exchange: it writes an ASCII command and waits for a fixed number of reply bytes.
 * Connect must run before ExecuteCommand or Disconnect, since both use the port it creates.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace MiriLor.Sensor
{
    public class ConnectionSERIAL : Connection
    {
        #region Variables
        SerialPort m_serialPort;
        private string m_comPort;
        private int m_baudSpeed;

        private static int SLEEP_TIME = 10;
        private static int TIMEOUT = 2;

        #endregion
        #region Propiedades
        /// <summary>
        /// Returns 0 until Connect has created the port.
        /// </summary>
        public override int BytesAvailable
        {
            get
            {
                if (m_serialPort != null)
                {
                    return m_serialPort.BytesToRead;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion
        #region Constructores
        public ConnectionSERIAL(ConnectionData _connectionData)
        {
            m_comPort = _connectionData.ComPort;
            m_baudSpeed = _connectionData.BaudSpeed;
        }


        #endregion
        public override bool TestConnection()
        {
            try
            {
                // Opens and closes a separate port with default settings, only to see whether the
                // named port can be opened; the configured speed is not used here.
                SerialPort testPort = new SerialPort(m_comPort);
                testPort.Open();
                testPort.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public override bool Connect()
        {
            try
            {
                m_serialPort = new SerialPort(m_comPort, m_baudSpeed, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                // Buffers of 10000 bytes hold a full 1616-byte profile reply with room to spare.
                m_serialPort.ReadBufferSize = 10000;
                m_serialPort.WriteBufferSize = 10000;
                m_serialPort.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool Disconnect()
        {
            try
            {
                // Before Connect the port field is null, so this throws and the method returns
                // false.
                m_serialPort.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

       


        public override byte[] ExecuteCommand(string _command, int _respondSize)
        {
            try
            {
                // A null command skips the write, so the call only waits for and reads bytes
                // already arriving.
                if (_command != null)
                {
                    m_serialPort.Write(_command);
                }

                //Wait for the rigth answer size, at most TIMEOUT seconds
                DateTime limit = DateTime.Now.AddSeconds(TIMEOUT);
                // Polls every 5 ms. With TIMEOUT 2, the reply must reach _respondSize bytes within
                // two seconds; otherwise the TimeoutError event fires and a SensorTimeoutException
                // reports the expected and received counts. Bytes beyond _respondSize stay in the
                // port buffer for the next read.
                while (m_serialPort.BytesToRead < _respondSize)
                {
                    if (DateTime.Now > limit)
                    {
                        OnTimeoutError(EventArgs.Empty);
                        throw new SensorTimeoutException(_respondSize + " bytes expected, " + m_serialPort.BytesToRead + " received");
                    }
                    Thread.Sleep(5);
                }

                //Data vector
                Byte[] receivedData = new Byte[_respondSize];

                //Read into data vector
                m_serialPort.Read(receivedData, 0, _respondSize);

                return receivedData;
            }
            catch (Exception e)
            {
                // Every failure, the timeout included, is rethrown as a plain Exception whose
                // message adds the command text, so callers catching SensorTimeoutException by
                // type will not see it here.
                throw new Exception("Error executing command: " + _command + " " + e.Message);
            }
            
            
        }
    }
}
