namespace GiftBox.Core.ASUSIDTestServiceReference {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.vendor.example/")]
    public partial class WSResult {

        private int resultCodeField;

        private string returnDataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ReturnData {
            get {
                return this.returnDataField;
            }
            set {
                this.returnDataField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class awscusinfoSoapClient : System.ServiceModel.ClientBase<GiftBox.Core.ASUSIDTestServiceReference.awscusinfoSoap>, GiftBox.Core.ASUSIDTestServiceReference.awscusinfoSoap {

        public awscusinfoSoapClient() {
        }

        public GiftBox.Core.ASUSIDTestServiceReference.WSResult call(string AppID, string AppKey, string ApiID, string ParaJson) {
            return base.Channel.call(AppID, AppKey, ApiID, ParaJson);
        }

        public System.Threading.Tasks.Task<GiftBox.Core.ASUSIDTestServiceReference.WSResult> callAsync(string AppID, string AppKey, string ApiID, string ParaJson) {
            return base.Channel.callAsync(AppID, AppKey, ApiID, ParaJson);
        }
    }
}
