namespace register.prirovo.com.DRAVEVEXRegistration
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContract(Namespace = "http://license.example/Registration/", ConfigurationName = "RegisterSoap")]
    public interface RegisterSoap
    {
        [System.ServiceModel.OperationContract(Action = "http://license.example/Registration/TestConnection", ReplyAction = "*")]
        TestConnectionResponse TestConnection(TestConnectionRequest request);

        [System.ServiceModel.OperationContract(Action = "http://license.example/Registration/RegisterDRAVEVEX", ReplyAction = "*")]
        RegisterDRAVEVEXResponse RegisterDRAVEVEX(RegisterDRAVEVEXRequest request);

        [System.ServiceModel.OperationContract(Action = "http://license.example/Registration/GetUnregisterNumberDRAVEVEX", ReplyAction = "*")]
        GetUnregisterNumberDRAVEVEXResponse GetUnregisterNumberDRAVEVEX(GetUnregisterNumberDRAVEVEXRequest request);

        [System.ServiceModel.OperationContract(Action = "http://license.example/Registration/UnregisterDRAVEVEX", ReplyAction = "*")]
        UnregisterDRAVEVEXResponse UnregisterDRAVEVEX(UnregisterDRAVEVEXRequest request);

        [System.ServiceModel.OperationContract(Action = "http://license.example/Registration/CheckCentralizedSerialQuantityStatus", ReplyAction = "*")]
        CheckCentralizedSerialQuantityStatusResponse CheckCentralizedSerialQuantityStatus(CheckCentralizedSerialQuantityStatusRequest request);
    }
}
