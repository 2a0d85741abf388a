/*
 * Holds three integers, Bytes, FirstActivePix and NumActivePix, given to the constructor and
 * exposed as read/write properties with no checks.
 */
namespace MiriLor.Sensor
{
    public class Signal
    {
        #region Var
        int m_bytes;
        int m_firstActivePix;
        int m_numActivePix;

        #endregion

        #region Propierties
        public int Bytes
        {
            get { return m_bytes; }
            set { m_bytes = value; }
        }

        public int FirstActivePix
        {
            get { return m_firstActivePix; }
            set { m_firstActivePix = value; }
        }

        public int NumActivePix
        {
            get { return m_numActivePix; }
            set { m_numActivePix = value; }
        }
        #endregion

        public Signal(int _bytes, int _firstActivePix, int _numActivePix)
        {
            m_bytes = _bytes;
            m_firstActivePix = _firstActivePix;
            m_numActivePix = _numActivePix;
        }
    }
}
