/*
 * Drives the sensor over a Connection, which is built here only for serial connection data. One
 * System.Timers.Timer polls either measurements or profiles, as chosen by startTimer, and each
 * tick sends one command and raises OnMeasuredDataRecieve or OnProfileRecieve with the decoded
 * reply. A busyStatus flag, shared by timer ticks and direct get_ calls, is waited on before each
 * exchange, set during it, and cleared on success and on failure. Connect must succeed before
 * polling or any get_ call, and stopTimer waits for a running exchange before stopping.
 * commandBuilder assembles value-carrying commands with a hex payload and an XOR checksum.
 */
using System;
using System.Linq;
using System.Text;
using System.Timers;
using System.Threading;

namespace MiriLor.Sensor
{
    public class SensorClass
    {
        #region Var
        /// <summary>
        /// Milliseconds between ticks in measurement mode (25) and profile mode (500); startTimer
        /// reads them when it runs, so changing them later applies at the next start.
        /// </summary>
        private int m_mainTimerInterval = 25;
        private int m_profileTImerInterval = 500;

        private Random rd = new Random();
        private System.Timers.Timer m_mainTimer;
        private Connection m_con;

        public delegate void onMeasuredDataRecieve(SensorDataFormat _sensorData);
        public event onMeasuredDataRecieve OnMeasuredDataRecieve;

        public delegate void onProfileRecieve(SensorProfileFormat _profile);
        public event onProfileRecieve OnProfileRecieve;

        /// <summary>
        /// Mode set by startTimer that decides which request each tick sends.
        /// </summary>
        private TimerType m_activeTimerType;
        bool busyStatus;

        const int EXPO_THRESHOLD_MIN = 0;       // a.k.a. 0000h
        const int EXPO_THRESHOLD_MAX = 37900;   // a.k.a. 940Ch
        #endregion

        #region Propierties
        public int MainTimerInterval
        {
            get { return m_mainTimerInterval; }
            set { m_mainTimerInterval = value;}
        }

        public int ProfileTImerInterval
        {
            get { return m_profileTImerInterval; }
            set { m_profileTImerInterval = value;}
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Spins with random 0–9 ms sleeps until the current exchange clears busyStatus; it has no
        /// time limit of its own, and an exchange ends at the latest at ExecuteCommand's two-second
        /// timeout.
        /// </summary>
        private void waitForNotBusy()
        {
            try
            {
                while (busyStatus)
                {
                    Thread.Sleep(rd.Next(0, 10));
                }
            }
            catch (Exception)
            {
                m_mainTimer.Stop();
            }
            
           
        }
        #endregion 

        public SensorClass(ConnectionData _connectionData)
        {
            // Only serial connection data creates a connection; any other type leaves m_con null.
            if (_connectionData.ConnectionType == ConnectionType.Type_SERIAL)
            {
                m_con = new ConnectionSERIAL(_connectionData);
            }

            //Configuracion del timer principal
            m_mainTimer = new System.Timers.Timer();
            m_mainTimer.Elapsed += new ElapsedEventHandler(mainTimer_Elapsed);
            m_mainTimer.Interval = m_mainTimerInterval;
        }

        /// <summary>
        /// Runs on a thread-pool thread. A tick that finds an exchange in progress is skipped
        /// rather than queued, no command is sent unless the matching event has a subscriber, and
        /// errors from the exchange are swallowed so the timer keeps running.
        /// </summary>
        private void mainTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {

                if (!busyStatus)
                {
                    if (m_activeTimerType == TimerType.MainReadingRecieving)
                    {
                        if (OnMeasuredDataRecieve != null)
                        {
                            get_Data();
                        }
                    }
                    else if (m_activeTimerType == TimerType.ProfileXRecieving)
                    {
                        if (OnProfileRecieve != null)
                        {
                            get_CCDProfile();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public void startTimer(TimerType _timerType)
        {
            try
            {
                m_activeTimerType = _timerType;

                //Set the timer interval
                if (_timerType == TimerType.MainReadingRecieving)
                {
                    m_mainTimer.Interval = m_mainTimerInterval;
                }
                else
                {
                    m_mainTimer.Interval = m_profileTImerInterval;
                }

                //Start the timer
                m_mainTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        public void stopTimer()
        {
            //Stop the timer until is not busy
            waitForNotBusy();
            m_mainTimer.Stop();
        }

        public bool Connect()
        {
            return m_con.Connect();
        }

        public bool Disconnect()
        {
            return m_con.Disconnect();
        }

        public SensorDataFormat get_Data()
        {
            try
            {
                //Wait for answers
                waitForNotBusy();
                busyStatus = true;

                // Measurement replies are 15 bytes; SensorDataFormat decodes the digits at
                // positions 5 to 11.
                SensorDataFormat output = new SensorDataFormat(m_con.ExecuteCommand(CommandProtocol.Get_Data, 15));
                // The flag is cleared before the event is raised, so a handler may issue its own
                // command without blocking in waitForNotBusy.
                busyStatus = false;

                //return output
                OnMeasuredDataRecieve?.Invoke(output);
                return output;
            }
            catch (Exception e)
            {
                // Clearing the flag on failure lets later calls proceed instead of waiting
                // forever.
                busyStatus = false;
                throw new Exception("Error getting data from sensor " + e.Message);
            }
        }

        public SensorProfileFormat get_CCDProfile()
        {
            try
            {
                //Wait for answers
                waitForNotBusy();
                busyStatus = true;

                // Profile replies are 1616 bytes: 1604 profile bytes plus a 12-byte tail decoded
                // by SensorProfileFormat.
                SensorProfileFormat output = new SensorProfileFormat(m_con.ExecuteCommand(CommandProtocol.Get_Profile, 1616));
                busyStatus = false;

                //return output
                OnProfileRecieve?.Invoke(output);
                return output;
            }
            catch (Exception e)
            {
                busyStatus = false;
                throw new Exception("Error getting CCD profile " + e.Message);
            }
        }

        public int get_Threshold()
        {
            try
            {
                //Wait for answers
                waitForNotBusy();
                busyStatus = true;

                // Threshold replies are 17 bytes; bytes 10 to 13 carry the value as four ASCII
                // hexadecimal digits, most significant first.
                byte[] Response = m_con.ExecuteCommand(CommandProtocol.Get_Threshold, 17);

                string temp = "";

                int x = 0;
                // Walks from byte 13 down to byte 10, prepending each digit, so the string ends up
                // in reply order; for bytes "1A0F" this builds "1A0F", and Convert gives 6671.
                while (x < 4)
                {
                    // Bytes below 65 ('A') are decimal digits: subtracting 48 gives 0–9, whose
                    // ToString is that digit. This changes the reply array in place.
                    if (Response[13 - x] < 65)
                    {
                        Response[13 - x] -= 48;

                        temp = Response[13 - x].ToString() + temp;
                    }
                    else
                    {
                        switch (Response[13 - x])
                        {
                            case 65:
                                temp = "A" + temp;
                                break;

                            case 66:
                                temp = "B" + temp;
                                break;

                            case 67:
                                temp = "C" + temp;
                                break;

                            case 68:
                                {
                                    temp = "D" + temp;
                                    break;
                                }

                            case 69:
                                {
                                    temp = "E" + temp;
                                    break;
                                }

                            case 70:
                                {
                                    temp = "F" + temp;
                                    break;
                                }
                        }
                    }
                    x++;
                }//Final While 
                int val_dec = Convert.ToInt32(temp, 16);
                busyStatus = false;

                //return output
                return val_dec;
            }
            catch (Exception e)
            {
                busyStatus = false;
                throw new Exception("Error getting CCD profile " + e.Message);
            }
        }


        #region tools

        /// <summary>
        /// XOR of all bytes, where an empty array gives 0; for example, 0x41 and 0x42 give 0x03.
        /// </summary>
        private byte computeXOR(byte[] _values)
        {
            byte output = 0x0;

            foreach (byte element in _values)
            {
                output = (byte)(output ^ element);
            }
            return output;
        }

        /// <summary>
        /// Builds a command as _begin, then _value in uppercase hex left-padded with zeros to eight
        /// digits, then the XOR of all those ASCII characters as two hex digits, then a closing
        /// "."; for example, a _value of 255 becomes "000000FF" after the prefix.
        /// </summary>
        public string commandBuilder(string _begin, int _value)
        {
            string middle = _value.ToString("X");

            // Padding covers lengths 1 to 7; an eight-digit result is left as is, and that
            // includes any negative value, whose "X" form always has eight digits.
            if (middle.Length == 7)
            {
                middle = "0" + middle;
            }
            else if (middle.Length == 6)
            {
                middle = "00" + middle;
            }
            else if (middle.Length == 5)
            {
                middle = "000" + middle;
            }
            else if (middle.Length == 4)
            {
                middle = "0000" + middle;
            }
            else if (middle.Length == 3)
            {
                middle = "00000" + middle;
            }
            else if (middle.Length == 2)
            {
                middle = "000000" + middle;
            }
            else if (middle.Length == 1)
            {
                middle = "0000000" + middle;
            }

            middle = _begin + middle;

            byte[] finalBytes = System.Text.Encoding.ASCII.GetBytes(middle);

            byte xorValue = computeXOR(finalBytes);

            string temp = xorValue.ToString("X");
            // A checksum below 0x10 prints as one digit, so a leading zero keeps it two characters
            // wide.
            if (temp.Length == 1)
            {
                temp = "0" + temp;
            }

            middle = middle + temp + ".";

            return middle;
        }
        #endregion


    }
}
