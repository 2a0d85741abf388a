// Stand-in for the laser displacement sensor (a device these machines lack). It serves one end of
// a serial line and answers the three commands that MiriLor's SensorClass sends with replies
// computed from its command line. It is not the sensor's firmware and knows no other command.
//
//   SensorDevice PORT THRESHOLD EXPO TEMPERATURE CENTROID STATUS DISTANCE [DISTANCE ...]
//
// Each Get_Data and each Get_Profile takes the next distance (in um), cycling through the list.
using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace SensorDevice
{
    public static class Program
    {
        private const int PROFILE_SIZE = 1604;
        private const int PEAK_WIDTH = 25;
        private const int FLOOR = 12;

        private static int m_threshold;
        private static int m_expo;
        private static double m_temperature;
        private static int m_centroid;
        private static int m_status;
        private static int[] m_distances;
        private static int m_nextDistance;

        public static int Main(string[] _args)
        {
            if (_args.Length < 7)
            {
                Console.Error.WriteLine("usage: SensorDevice PORT THRESHOLD EXPO TEMPERATURE CENTROID STATUS DISTANCE [DISTANCE ...]");
                return 2;
            }
            m_threshold = int.Parse(_args[1], CultureInfo.InvariantCulture);
            m_expo = int.Parse(_args[2], CultureInfo.InvariantCulture);
            m_temperature = double.Parse(_args[3], CultureInfo.InvariantCulture);
            m_centroid = int.Parse(_args[4], CultureInfo.InvariantCulture);
            m_status = int.Parse(_args[5], CultureInfo.InvariantCulture);
            m_distances = _args.Skip(6).Select(a => int.Parse(a, CultureInfo.InvariantCulture)).ToArray();

            SerialPort port = new SerialPort(_args[0], 115200, Parity.None, 8, StopBits.One);
            port.Open();
            Console.WriteLine("Listening on " + _args[0]);

            StringBuilder frame = null;
            while (true)
            {
                char c = (char)port.ReadByte();
                if (c == '/')
                {
                    frame = new StringBuilder();
                }
                if (frame == null)
                {
                    continue;
                }
                frame.Append(c);
                if (c == '.')
                {
                    byte[] reply = answer(frame.ToString());
                    if (reply != null)
                    {
                        port.Write(reply, 0, reply.Length);
                    }
                    frame = null;
                }
            }
        }

        private static byte[] answer(string _command)
        {
            switch (_command)
            {
                // 15 bytes: the command's body, the distance as 7 digits (indexes 5 to 11), checksum.
                case "/000D5B.":
                    return asciiFrame("000D", nextDistance().ToString("D7", CultureInfo.InvariantCulture));

                // 17 bytes: the command's body, the threshold as 4 hex digits (indexes 10 to 13), checksum.
                case "/05ACFRR7168.":
                    return asciiFrame("05ACFRR71", m_threshold.ToString("X4", CultureInfo.InvariantCulture));

                // 1616 bytes: the profile, then the 12-byte big-endian tail.
                case "/02ACPR2D.":
                    return profile();

                default:
                    return null;
            }
        }

        private static int nextDistance()
        {
            int distance = m_distances[m_nextDistance];
            m_nextDistance = (m_nextDistance + 1) % m_distances.Length;
            return distance;
        }

        private static byte[] asciiFrame(string _body, string _value)
        {
            string frame = "/" + _body + _value;
            byte xor = 0;
            foreach (byte b in Encoding.ASCII.GetBytes(frame))
            {
                xor ^= b;
            }
            return Encoding.ASCII.GetBytes(frame + xor.ToString("X2", CultureInfo.InvariantCulture) + ".");
        }

        private static byte[] profile()
        {
            byte[] output = new byte[PROFILE_SIZE + 12];

            // A triangular peak of full height at the centroid pixel on a low floor.
            for (int i = 0; i < PROFILE_SIZE; i++)
            {
                int height = 255 - Math.Abs(i - m_centroid) * (255 - FLOOR) / PEAK_WIDTH;
                output[i] = (byte)Math.Max(FLOOR, height);
            }

            int whole = (int)Math.Floor(m_temperature);
            int distance = nextDistance();
            byte[] tail =
            {
                (byte)(m_expo >> 8), (byte)m_expo,
                (byte)whole, (byte)((m_temperature - whole) * 256),
                (byte)(m_centroid >> 8), (byte)m_centroid,
                (byte)(m_status >> 8), (byte)m_status,
                (byte)(distance >> 24), (byte)(distance >> 16), (byte)(distance >> 8), (byte)distance
            };
            tail.CopyTo(output, PROFILE_SIZE);
            return output;
        }
    }
}
