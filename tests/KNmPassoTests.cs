using System.Runtime.InteropServices;
using KNmPassoBD;
using Xunit;

namespace KNmPassoBD.Tests
{
    public class KNmPassoTests
    {
        [Fact]
        public void UnaLlamadaAntesDeSetAppserverTerminaEnCOMException()
        {
            var passo = new KNmPasso();
            Assert.Throws<COMException>(() => passo.BuscarFechaServidor());
        }
    }
}
