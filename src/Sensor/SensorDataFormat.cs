/*
 * Decodes a measurement reply by reading bytes 5 through 11 as seven ASCII decimal digits, most
 * significant first; for example, "0012345" gives 12345.
 */
using System;

namespace MiriLor.Sensor
{
    public class SensorDataFormat
    {
        #region Variables
        int m_measuredValue;
        #endregion

        #region Propiedades
        public int MeasuredValue
        {
            get { return m_measuredValue; }
            set { m_measuredValue = value; }
        }
        #endregion

        public SensorDataFormat(byte[] _inputData)
        {
            //Decodifiacion del valor de medida
            for (int i = 0; i < 7; i++)
            {
                // The digit value is written back into the array, so the caller's buffer is
                // altered.
                _inputData[11 - i] -= 0x30;

                m_measuredValue += _inputData[11 - i] * (int)System.Math.Pow(10,i);
            }
        }
    }
}
