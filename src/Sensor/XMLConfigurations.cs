/*
 * Reads sensor settings from an XML file in the constructor, picking out the SPIX_SIZE and
 * BAUD_RATE elements by name and ignoring all others. Any read or parse error is swallowed,
 * leaving the values read so far and the defaults (pixel size 0, baud 115200) for the rest.
 */
using System;
using System.Xml;
using System.Globalization;

namespace MiriLor.Sensor
{
    public class XMLConfigurations
    {
        #region Var
        private double m_pixelSize;
        private int m_pixelRange;
        private int m_baudRate = 115200;

        private XmlTextReader m_reader;
        #endregion

        #region Propierties
        public double SPIX_SIZE
        {
            get { return m_pixelSize; }
        }
        public int SPIX_RANGE
        {
            get { return m_pixelRange; }
        }
        public int BAUD_RATE
        {
            get { return m_baudRate; }
            set { m_baudRate = value; }
        }
        #endregion

        public XMLConfigurations(string _xmlFile)
        {
            try
            {
                m_reader = new XmlTextReader(_xmlFile);
                m_reader.XmlResolver = null;

                while (m_reader.Read())
                {
                    if (m_reader.NodeType == XmlNodeType.Element)
                    {
                        switch (m_reader.Name)
                        {
                            case "SPIX_SIZE":
                                {
                                    m_reader.Read();
                                    // Parsed with the invariant culture, so a value such as 0.014
                                    // reads the same under any system locale.
                                    m_pixelSize = double.Parse(m_reader.Value, CultureInfo.InvariantCulture);
                                    break;
                                }

                            case "BAUD_RATE":
                                {
                                    m_reader.Read();
                                    // Without a BAUD_RATE element the value stays 115200; the
                                    // setter can still override it after loading.
                                    m_baudRate = int.Parse(m_reader.Value);
                                    break;
                                }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                m_reader.Close();
            }
        }
    }
}
