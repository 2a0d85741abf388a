using System;

namespace MiriLor.Sensor
{
    //Clase abstracta que define la base para los metodos de conexion
    public abstract class Connection
    {
        /// <summary>
        /// Evento que marca cuando se ha excedido el tiempo de espera permitido para una respuesta del dispositivo.
        /// </summary>
        public event System.EventHandler TimeoutError;

        /// <summary>
        /// Propiedad que devuerlve la cantidad de bytes disponibles para leer durante la comunicación
        /// </summary>
        public abstract int BytesAvailable
        {
            get;
        }

        /// <summary>
        /// Metodode conexión. La implementación se hace en cada clase hija.
        /// </summary>
        /// <returns>true - Conexion exitosa</returns>
        /// <returns>false - Error de conexión</returns>
        public abstract bool TestConnection();
        /// <summary>
        /// Returns false on failure instead of throwing.
        /// </summary>
        public abstract bool Connect();

        /// <summary>
        /// Metodo de desconexión. La implementación se hace en cada clase hija.
        /// </summary>
        /// <returns>true - Desconexion exitosa</returns>
        /// <returns>false - Error de desconexión</returns>
        public abstract bool Disconnect();
        /// <summary>
        /// Implementations send the command and return exactly _respondSize bytes of reply.
        /// </summary>
        public abstract byte[] ExecuteCommand(string _command, int _respondSize);

        /// <summary>
        /// Copying the handler to a local first avoids a null call if the last subscriber leaves
        /// between the check and the call.
        /// </summary>
        protected virtual void OnTimeoutError(EventArgs e)
        {
            //Invoke the event.
            EventHandler handler = TimeoutError;
            if (handler != null)
            {
                handler(this, e);
            }
        
        }
    }
}
