/*
 * Splits a 1616-byte profile reply into 1604 raw profile bytes and a 12-byte tail of big-endian
 * fields: exposure, temperature, centroid, status and a 32-bit distance.
 */
using System.Linq;

namespace MiriLor.Sensor
{
    public class SensorProfileFormat
    {
        #region Variables
        private int m_expo;
        private double m_distance;
        private double m_temp;
        private int m_centroid;
        private int m_status;
        private byte[] m_profileData;
        #endregion

        #region Propiedades
            public int Expo
            {
                get { return m_expo; }
                set { m_expo = value; }
            }

            public double Distance
            {
                get { return m_distance; }
                set { m_distance = value; }
            }

            public double Temp
            {
                get { return m_temp; }
                set { m_temp = value; }
            }

            public int Centroid
            {
                get { return m_centroid; }
                set { m_centroid = value; }
            }

            public int Status
            {
                get { return m_status; }
                set { m_status = value; }
            }

            public byte[] ProfileData
            {
                get { return m_profileData; }
                set { m_profileData = value; }
            }
        #endregion

            public SensorProfileFormat(byte[] _inputData)
            {
                    m_profileData = _inputData.Take(1604).ToArray();
                    byte[] TAIL = _inputData.Skip(1604).Take(12).ToArray();

                    // Take and Skip return shorter arrays for a shorter reply, so fewer than 1616
                    // bytes leaves TAIL short, and indexing it throws.
                    m_expo = TAIL[0] * 256 + TAIL[1];

                    // Whole degrees from TAIL[2] plus TAIL[3] scaled by 0.0625/16; TAIL[2] = 25
                    // and TAIL[3] = 128 give 25.5.
                    m_temp = TAIL[2] + ((0.0625 * TAIL[3]) / 16);

                    m_centroid = TAIL[4] * 256 + TAIL[5];

                    m_status = TAIL[6] * 256 + TAIL[7];

                    // Two 16-bit halves combined as high * 65536 + low; the bytes 00 01 00 02 give
                    // 65538.
                    m_distance = ((TAIL[8] * 256 + TAIL[9]) * 65536) + (TAIL[10] * 256 + TAIL[11]);
            }
    }
}
