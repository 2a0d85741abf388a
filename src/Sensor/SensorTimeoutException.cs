/*
 * Exception for a serial reply timeout; its message gets a fixed prefix.
 */
using System;

namespace MiriLor.Sensor
{
    public class SensorTimeoutException : SystemException
    {
        public SensorTimeoutException(string _message) : base("Network timout error " + _message) { }
    }
}
