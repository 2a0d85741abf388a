/*
 * Checks that SensorClass.commandBuilder appends a value as eight upper-case hex digits, then the
 * two-hex-digit XOR checksum of everything before it, then a period.
 */
using System.Text;
using MiriLor.Sensor;
using Xunit;

namespace MiriLor.Tests
{
    public class CommandBuilderTests
    {
        private static string Checksum(string _frame)
        {
            byte xor = 0;
            foreach (byte b in Encoding.ASCII.GetBytes(_frame))
            {
                xor ^= b;
            }
            return xor.ToString("X2");
        }

        [Theory]
        [InlineData(255, "000000FF")]
        [InlineData(70000, "00011170")]
        public void WritesTheValueAsEightHexDigitsWithItsChecksum(int _value, string _digits)
        {
            SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.Type_SERIAL, "unused", 115200));
            string body = CommandProtocol.Set_Value + _digits;

            Assert.Equal(body + Checksum(body) + ".", sensor.commandBuilder(CommandProtocol.Set_Value, _value));
        }
    }
}
