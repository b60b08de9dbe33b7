namespace KBiCDianBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    public class KBiCDianTests
    {
        [Fact]
        public void CallBeforeSetAppserverIsCOMException()
        {
            var bridge = new KBiCDian();
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => bridge.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }
    }
}
