namespace MiriLor.Sensor
{
    /// <summary>
    /// Modos del timer principal: lectura de la distancia o del perfil CCD.
    /// </summary>
    public enum TimerType
    {
        MainReadingRecieving,
        ProfileXRecieving
    }
}
