namespace MiriLor.Sensor
{
    /// <summary>
    /// Tipos de conexión con el sensor.
    /// </summary>
    public enum ConnectionType
    {
        Type_SERIAL
    }
}
