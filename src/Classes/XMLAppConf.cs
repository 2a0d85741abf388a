/*
 * Loads and saves the application settings file, a flat XML document whose named elements hold the
 * default network address, the default serial port, two timer values and the name of a default
 * settings file. The constructor reads the file at once, so the properties hold file values right
 * after construction, or the field defaults where an element or the whole file is missing. Callers
 * can change the address, port and file name through the setters, then call writeXML to rewrite
 * the whole file from the current fields in the same element layout that readXML understands.
 */
using System;
using System.Text;
using System.Xml;

namespace MiriLor.Classes
{
    class XMLAppConf
    {
        #region Var
        private string m_defaultIP;
        private string m_defaultCom;
        private int m_mainTimerValue;
        private int m_profileTimerValue;
        private string m_xmlFile;
        private XmlTextReader m_reader;
        private XmlTextWriter m_writer;
        #endregion

        #region Propierties
        public string DefaultIP
        {
            get
            {
                return m_defaultIP;
            }
            set
            {
                m_defaultIP = value;
            }
        }

        public string DefaultCom
        {
            get
            {
                return m_defaultCom;
            }
            set
            {
                m_defaultCom = value;
            }
        }

        public int MainTimerValue
        {
            get
            {
                return m_mainTimerValue;
            }
        }

        public int ProfileTimerValue
        {
            get
            {
                return m_profileTimerValue;
            }
        }

        /// <summary>
        /// The getter adds the "XML\\" folder prefix while the setter and writeXML use the bare
        /// name, so a value read from the file and saved again keeps no prefix; with the default
        /// the getter returns "XML\\Default.xml".
        /// </summary>
        public string DefaultXML
        {
            get
            {
                return "XML\\" + m_defaultXML;
            }
            set
            {
                m_defaultXML = value;
            }
        }

        private string m_defaultXML = "Default.xml";
#endregion

        public XMLAppConf(string _file)
        {
            m_xmlFile = _file;
            readXML();
        }
        public void readXML()
        {
            try
            {
                m_reader = new XmlTextReader(m_xmlFile);
                // Setting the resolver to null keeps the reader from fetching external resources,
                // such as DTDs, that the file references.
                m_reader.XmlResolver = null;

                while (m_reader.Read())
                {
                    if (m_reader.NodeType == XmlNodeType.Element)
                    {
                        switch (m_reader.Name)
                        {
                            case "DEFAULT_IP":
                                {
                                    // Moving one node past the element start lands on its text
                                    // node, whose Value is the setting; an empty element leaves
                                    // Value empty, and int.Parse on it throws, which ends reading
                                    // with the values read so far kept.
                                    m_reader.Read();
                                    m_defaultIP = m_reader.Value;
                                    break;
                                }

                            case "DEFAULT_COM":
                                {
                                    m_reader.Read();
                                    m_defaultCom = m_reader.Value;
                                    break;
                                }

                            case "MAIN_TIMER":
                                {
                                    m_reader.Read();
                                    m_mainTimerValue = int.Parse(m_reader.Value);
                                    break;
                                }

                            case "PROFILE_TIMER":
                                {
                                    m_reader.Read();
                                    m_profileTimerValue = int.Parse(m_reader.Value);
                                    break;
                                }

                            case "DEFAULT_XML":
                                {
                                    m_reader.Read();
                                    m_defaultXML = m_reader.Value;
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
                // Any read or parse error is swallowed by the catch above, so a missing or
                // malformed file only leaves fields at their defaults; the reader is closed either
                // way.
                m_reader.Close();
            }
        }

        public void writeXML()
        {
            try
            {
                // Creating the writer replaces any existing file content; errors here or later are
                // swallowed, so a failed save gives the caller no sign.
                m_writer = new XmlTextWriter(m_xmlFile, Encoding.UTF8);
                
                m_writer.WriteStartDocument();

                m_writer.WriteStartElement("APPLICATION");

                // Newlines are written as text content of APPLICATION between the child elements,
                // which puts one setting per line without turning on indentation.
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("DEFAULT_IP");
                m_writer.WriteString(m_defaultIP);
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("DEFAULT_COM");
                m_writer.WriteString(m_defaultCom);
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("MAIN_TIMER");
                m_writer.WriteString(m_mainTimerValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("PROFILE_TIMER");
                m_writer.WriteString(m_profileTimerValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                m_writer.WriteStartElement("DEFAULT_XML");
                m_writer.WriteString(m_defaultXML);
                m_writer.WriteEndElement();
                m_writer.WriteString(Environment.NewLine);

                // Closing the root element before Close completes the document, and Close flushes
                // the buffered output to the file.
                m_writer.WriteEndElement();
                m_writer.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
