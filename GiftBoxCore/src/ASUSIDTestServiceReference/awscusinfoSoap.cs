namespace GiftBox.Core.ASUSIDTestServiceReference {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ws.vendor.example/", ConfigurationName="ASUSIDTestServiceReference.awscusinfoSoap")]
    public interface awscusinfoSoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://ws.vendor.example/call", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GiftBox.Core.ASUSIDTestServiceReference.WSResult call(string AppID, string AppKey, string ApiID, string ParaJson);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ws.vendor.example/call", ReplyAction="*")]
        System.Threading.Tasks.Task<GiftBox.Core.ASUSIDTestServiceReference.WSResult> callAsync(string AppID, string AppKey, string ApiID, string ParaJson);
    }
}
