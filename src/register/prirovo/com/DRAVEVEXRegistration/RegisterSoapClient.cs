/*
 * WCF message contracts and a ClientBase wrapper for the registration SOAP service. Each public
 * method builds a request contract, sends it through Channel and returns the single result member
 * of the response. WrapperName and WrapperNamespace name the elements that wrap each body, so they
 * must match the service's operation and response names exactly. The binding and address come from
 * the caller, as in CentralizedSerialSupport, not from configuration.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace register.prirovo.com.DRAVEVEXRegistration
{
    static class RegisterNamespace
    {
        /// <summary>
        /// Every wrapper and body member below uses this namespace, so it must equal the service's
        /// own namespace.
        /// </summary>
        public const string Value = "http://license.example/Registration/";
    }

    /// <summary>
    /// Even a call with no parameters needs its empty wrapper element.
    /// </summary>
    [MessageContract(WrapperName = "TestConnection", WrapperNamespace = RegisterNamespace.Value)]
    public class TestConnectionRequest
    {
    }

    [MessageContract(WrapperName = "TestConnectionResponse", WrapperNamespace = RegisterNamespace.Value)]
    public class TestConnectionResponse
    {
        /// <summary>
        /// The field name is the element name read from the response, so renaming the field changes
        /// the XML that is expected.
        /// </summary>
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public string TestConnectionResult;
    }

    [MessageContract(WrapperName = "RegisterDRAVEVEX", WrapperNamespace = RegisterNamespace.Value)]
    public class RegisterDRAVEVEXRequest
    {
        /// <summary>
        /// Order fixes the element sequence in the body. Without it, body members would be sent in
        /// alphabetical order, with address first instead of serialNumber.
        /// </summary>
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 0)] public string serialNumber;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 1)] public string notes;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 2)] public string userName;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 3)] public string email;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 4)] public string regNumber;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 5)] public string regInfo;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 6)] public string address;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 7)] public string upgradeSerialNumber;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 8)] public string reseller;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 9)] public string version;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 10)] public string extra;
    }

    [MessageContract(WrapperName = "RegisterDRAVEVEXResponse", WrapperNamespace = RegisterNamespace.Value)]
    public class RegisterDRAVEVEXResponse
    {
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public string RegisterDRAVEVEXResult;
    }

    [MessageContract(WrapperName = "GetUnregisterNumberDRAVEVEX", WrapperNamespace = RegisterNamespace.Value)]
    public class GetUnregisterNumberDRAVEVEXRequest
    {
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public string serialNumber;
    }

    [MessageContract(WrapperName = "GetUnregisterNumberDRAVEVEXResponse", WrapperNamespace = RegisterNamespace.Value)]
    public class GetUnregisterNumberDRAVEVEXResponse
    {
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public string GetUnregisterNumberDRAVEVEXResult;
    }

    [MessageContract(WrapperName = "UnregisterDRAVEVEX", WrapperNamespace = RegisterNamespace.Value)]
    public class UnregisterDRAVEVEXRequest
    {
        /// <summary>
        /// Sent as serialNumber, unregisterNumber, unregisterCode, in that order.
        /// </summary>
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 0)] public string serialNumber;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 1)] public string unregisterNumber;
        [MessageBodyMember(Namespace = RegisterNamespace.Value, Order = 2)] public string unregisterCode;
    }

    [MessageContract(WrapperName = "UnregisterDRAVEVEXResponse", WrapperNamespace = RegisterNamespace.Value)]
    public class UnregisterDRAVEVEXResponse
    {
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public string UnregisterDRAVEVEXResult;
    }

    [MessageContract(WrapperName = "CheckCentralizedSerialQuantityStatus", WrapperNamespace = RegisterNamespace.Value)]
    public class CheckCentralizedSerialQuantityStatusRequest
    {
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public string serialNumber;
    }

    [MessageContract(WrapperName = "CheckCentralizedSerialQuantityStatusResponse", WrapperNamespace = RegisterNamespace.Value)]
    public class CheckCentralizedSerialQuantityStatusResponse
    {
        /// <summary>
        /// The result is a data contract rather than a string, so its fields are read by the data
        /// contract serializer.
        /// </summary>
        [MessageBodyMember(Namespace = RegisterNamespace.Value)]
        public CheckCentralizedSerialQuantityStatusResult CheckCentralizedSerialQuantityStatusResult;
    }

    /// <summary>
    /// With no Order on its members, the serializer expects them alphabetically: SerialInactive,
    /// SerialQuantity, SerialValid.
    /// </summary>
    [DataContract(Namespace = RegisterNamespace.Value)]
    public class CheckCentralizedSerialQuantityStatusResult
    {
        [DataMember] public bool SerialValid;
        [DataMember] public int SerialQuantity;
        /// <summary>
        /// Read together with SerialValid: a valid but inactive serial is stored with a count of 0.
        /// </summary>
        [DataMember] public bool SerialInactive;
    }

    /// <summary>The client of the registration service.</summary>
    public class RegisterSoapClient : ClientBase<RegisterSoap>
    {
        /// <summary>
        /// Takes the binding and endpoint directly, so no client section in the configuration file
        /// is needed.
        /// </summary>
        public RegisterSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public string TestConnection()
        {
            // A fault or communication failure surfaces as an exception to the caller.
            return Channel.TestConnection(new TestConnectionRequest()).TestConnectionResult;
        }

        public string RegisterDRAVEVEX(string serialNumber, string notes, string userName, string email, string regNumber, string regInfo,
            string address, string upgradeSerialNumber, string reseller, string version, string extra)
        {
            // Arguments are copied one by one into the request fields. Every parameter is a
            // string, so swapping two at a call site still compiles, and their order must be
            // checked by hand.
            return Channel.RegisterDRAVEVEX(new RegisterDRAVEVEXRequest
            {
                serialNumber = serialNumber, notes = notes, userName = userName, email = email, regNumber = regNumber, regInfo = regInfo,
                address = address, upgradeSerialNumber = upgradeSerialNumber, reseller = reseller, version = version, extra = extra
            }).RegisterDRAVEVEXResult;
        }

        public string GetUnregisterNumberDRAVEVEX(string serialNumber)
        {
            // Only the serial number is sent, and the returned text is passed back as it is.
            return Channel.GetUnregisterNumberDRAVEVEX(new GetUnregisterNumberDRAVEVEXRequest { serialNumber = serialNumber }).GetUnregisterNumberDRAVEVEXResult;
        }

        public string UnregisterDRAVEVEX(string serialNumber, string unregisterNumber, string unregisterCode)
        {
            // Arguments fill the three request fields in declaration order.
            return Channel.UnregisterDRAVEVEX(new UnregisterDRAVEVEXRequest
            {
                serialNumber = serialNumber, unregisterNumber = unregisterNumber, unregisterCode = unregisterCode
            }).UnregisterDRAVEVEXResult;
        }

        public CheckCentralizedSerialQuantityStatusResult CheckCentralizedSerialQuantityStatus(string serialNumber)
        {
            // The data contract is returned as received, so callers check SerialValid before using
            // SerialQuantity.
            return Channel.CheckCentralizedSerialQuantityStatus(new CheckCentralizedSerialQuantityStatusRequest { serialNumber = serialNumber }).CheckCentralizedSerialQuantityStatusResult;
        }
    }
}
