// Stand-in for the licence server: hosts the RegisterSoap contract with WCF's BasicHttpBinding on the
// address given (default http://127.0.0.1:8091/Registration/register.asmx) and refuses every request.
// It grants no serial: registration answers code 1 (wrong serial number), the unregister number
// code 0, the unregister code 9 (not registered) and the quantity status "not valid".
using System;
using System.ServiceModel;
using System.Threading;
using register.prirovo.com.DRAVEVEXRegistration;

namespace LicenseServer
{
    class RefusingRegistration : RegisterSoap
    {
        public TestConnectionResponse TestConnection(TestConnectionRequest request)
        {
            return new TestConnectionResponse { TestConnectionResult = "OK" };
        }

        public RegisterDRAVEVEXResponse RegisterDRAVEVEX(RegisterDRAVEVEXRequest request)
        {
            return new RegisterDRAVEVEXResponse { RegisterDRAVEVEXResult = "1" };
        }

        public GetUnregisterNumberDRAVEVEXResponse GetUnregisterNumberDRAVEVEX(GetUnregisterNumberDRAVEVEXRequest request)
        {
            return new GetUnregisterNumberDRAVEVEXResponse { GetUnregisterNumberDRAVEVEXResult = "0" };
        }

        public UnregisterDRAVEVEXResponse UnregisterDRAVEVEX(UnregisterDRAVEVEXRequest request)
        {
            return new UnregisterDRAVEVEXResponse { UnregisterDRAVEVEXResult = "9" };
        }

        public CheckCentralizedSerialQuantityStatusResponse CheckCentralizedSerialQuantityStatus(CheckCentralizedSerialQuantityStatusRequest request)
        {
            return new CheckCentralizedSerialQuantityStatusResponse
            {
                CheckCentralizedSerialQuantityStatusResult = new CheckCentralizedSerialQuantityStatusResult { SerialValid = false }
            };
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            Uri address = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8091/Registration/register.asmx");
            ServiceHost host = new ServiceHost(typeof(RefusingRegistration), address);
            host.AddServiceEndpoint(typeof(RegisterSoap), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine("Licence server stand-in listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
